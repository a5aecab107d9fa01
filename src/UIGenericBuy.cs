using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Class that creates a bunch of prefabs to let the player choose what to buy or sell in a given facility.
/// </summary>
public class UIGenericBuy : MonoBehaviour {

    #region PUBLIC_VARS

    // Public vars
    /// <summary>
    /// The content object where the prefabs are to be placed.
    /// </summary>
    public GameObject content;
    /// <summary>
    /// Prefab of the overlay to be created for merging two or more boxes.
    /// </summary>
    public RectTransform combinedOverlayPrefab;

    #endregion


    #region PRIVATE_VARS
    /// <summary>
    /// list of overlays generated so far
    /// </summary>
    private List<RectTransform> mCombinedOverlays = new List<RectTransform>();

    /// <summary>
    /// height of the product box prefabs
    /// </summary>
    private float mBoxHeight;

    /// <summary>
    /// reference to the ScrollRect.
    /// </summary>
    public ScrollRect scrollRect;

    /// <summary>
    /// list of boxes generated so far
    /// </summary>
    private List<ProductDealerBoxBuy> mProductDealerBoxes = new List<ProductDealerBoxBuy>();

    /// <summary>
    /// is this UI menu initialized ?
    /// </summary>
    private bool mIsInit = false;

    #endregion

    #region PUBLIC_METHODS
    public void GeneratePopup(FarmBuilding building, List<FarmProduct> products, ProductDealerBox.BoxType boxType)
    {
        // if reseting UI, then destroy all dealer boxes
        if (mIsInit)
        {
            int childCount = mProductDealerBoxes.Count;
            for (int i = childCount - 1; i >= 0; i--)
            {
                Destroy(mProductDealerBoxes[i].gameObject);
            }
        }
        // else, destroy all children of the content
        else
        {
            int childCount = content.transform.childCount;
            for (int i = childCount - 1; i >= 0; i--)
            {
                Destroy(content.transform.GetChild(i).gameObject);
            }
            mIsInit = true;
        }

        mProductDealerBoxes.Clear();

        foreach (FarmProduct p in products)
        {
            RectTransform newProductBox = Instantiate(GameController.getInstance().buyGenericProductBox);
            newProductBox.SetParent(content.GetComponent<RectTransform>());

            newProductBox.GetComponent<RectTransform>().localScale = Vector3.one;
            newProductBox.GetComponent<RectTransform>().localPosition = Vector3.zero;

            ProductDealerBoxBuy pdbb = newProductBox.GetComponent<ProductDealerBoxBuy>();
            pdbb.product = p;
            pdbb.boxType = boxType;
            pdbb.building = building;
            pdbb.buildingProduct = building.GetProduct(p);
            pdbb.Init();

            newProductBox.gameObject.SetActive(true);
            mProductDealerBoxes.Add(pdbb);
        }

        if (mProductDealerBoxes.Count > 0)
        {
            mBoxHeight = mProductDealerBoxes[0].GetComponent<LayoutElement>().preferredHeight;
        }
        MergeOverlays();
    }

    #endregion
    #region PRIVATE_METHODS

    /// <summary>
    /// We've to iterate through all created boxes, find unaffordable boxes and merge them into a single overlay.
    /// </summary>
    private void MergeOverlays()
    {
        // overlay has already been started and is progress, currenlty storing combined
        // overlay into overlayStartPos and overlayEndPos
        bool overlayOpen = false;

        float overlayStartPos = 0;
        float overlayEndPos = 0;

        // we try to reuse the overlays instantiated previously
        int overlayIndex = 0;

        foreach (RectTransform rt in mCombinedOverlays)
        {
            rt.gameObject.SetActive(false);
        }

        // to store the product boxes that are not affordable
        List<ProductDealerBoxBuy> unAffordableProductBoxes = new List<ProductDealerBoxBuy>();
        for (int i = 0; i < mProductDealerBoxes.Count; i++)
        {
            ProductDealerBoxBuy productBox = mProductDealerBoxes[i];
            RectTransform productTransform = productBox.GetComponent<RectTransform>();

            if (productBox.overlay.activeSelf)
            {
                // start of this overlay, mark overlayOpen as true
                if (!overlayOpen)
                    overlayOpen = true;
                // currently open overlay, add the current box to the list of merged boxes
                unAffordableProductBoxes.Add(productBox);
                overlayEndPos += mBoxHeight;
            }
            else
            {
                if (overlayOpen)
                {
                    // completion of the combined overlay detected, close it
                    overlayOpen = false;
                    if (unAffordableProductBoxes.Count > 1)
                    {
                        if (overlayIndex < mCombinedOverlays.Count)
                        {
                            mCombinedOverlays[overlayIndex].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, overlayStartPos, overlayEndPos);
                            mCombinedOverlays[overlayIndex].gameObject.SetActive(true);
                            mCombinedOverlays[overlayIndex].SetAsLastSibling();
                            overlayIndex++;
                        }
                        else
                        {
                            RectTransform combinedOverlay = Instantiate(combinedOverlayPrefab);
                            combinedOverlay.SetParent(content.transform, false);
                            combinedOverlay.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, overlayStartPos, overlayEndPos);
                            combinedOverlay.SetAsLastSibling();
                            mCombinedOverlays.Add(combinedOverlay);
                            overlayIndex++;
                        }

                        foreach (ProductDealerBoxBuy pdb in unAffordableProductBoxes)
                        {
                            pdb.overlay.SetActive(false);
                        }
                    }
                    // the current box is not covered, so move past it as well
                    overlayStartPos += overlayEndPos + mBoxHeight;
                    overlayEndPos = 0;
                    unAffordableProductBoxes.Clear();
                }
                else
                {
                    // currently closed, keep moving the overlay down
                    overlayStartPos += mBoxHeight;
                }
            }
        }

        // it is possible to close the iteration without completing the overlay
        if (overlayOpen)
        {
            if (overlayIndex < mCombinedOverlays.Count)
            {
                mCombinedOverlays[overlayIndex].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, overlayStartPos, overlayEndPos);
                mCombinedOverlays[overlayIndex].gameObject.SetActive(true);
                mCombinedOverlays[overlayIndex].SetAsLastSibling();
            }
            else
            {
                RectTransform combinedOverlay = Instantiate(combinedOverlayPrefab);
                combinedOverlay.SetParent(content.transform, false);
                combinedOverlay.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, overlayStartPos, overlayEndPos);
                combinedOverlay.SetAsLastSibling();
                mCombinedOverlays.Add(combinedOverlay);
            }

            foreach (ProductDealerBoxBuy pdb in unAffordableProductBoxes)
            {
                pdb.overlay.SetActive(false);
            }
        }
    }
    #endregion
}
