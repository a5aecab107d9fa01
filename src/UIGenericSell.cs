/*
 * Builds the sell list for a facility, showing only the products the player's current vehicle
 * carries. GeneratePopup only stores the building, product list and box type, and OnEnable later
 * uses them to rebuild the list, so GeneratePopup has to be called before the object is enabled.
 * Each created sell box gets a reference back to this component, and Dest removes a single box.
 * Both OnEnable and Dest switch the noContent panel on whenever the content object ends up with no
 * children.
 */
using UnityEngine;

/// <summary>
/// Class that prepares UI to show what a player can sell in the given facility.
/// </summary>
public class UIGenericSell : MonoBehaviour
{

    private FarmBuilding building;
    private System.Collections.Generic.List<FarmProduct> products;
    private ProductDealerBox.BoxType boxType;

    /// <summary>
    /// Variable referencing the UI to be shown in case there is nothing to sell
    /// </summary>
    public GameObject noContent;

    /// <summary>
    /// the main UI element that acts as a parent UI to all sell dealerboxes
    /// </summary>
    public GameObject content;

    public void GeneratePopup(FarmBuilding building, System.Collections.Generic.List<FarmProduct> products, ProductDealerBox.BoxType boxType)
    {
        this.building = building;
        this.products = products;
        this.boxType = boxType;
    }

    /// <summary>
    /// Runs every time the popup is shown, so the list always matches the vehicle's cargo at that
    /// moment.
    /// </summary>
    private void OnEnable()
    {
        int childCount = content.GetComponent<RectTransform>().childCount;
        for (int i = childCount - 1; i >= 0; i--)
        {
            // Destroy only takes effect at the end of the frame, so the child is also detached
            // right away; otherwise it would still count toward the childCount check below.
            Destroy(content.GetComponent<RectTransform>().GetChild(i).gameObject);
            content.GetComponent<RectTransform>().GetChild(i).SetParent(null);
        }

        // With no current vehicle, no boxes are created and the noContent panel is shown.
        Vehicle v = Player.GetInstance().currentVehicle;

        if (v != null)
        {
            foreach (FarmProduct p in products)
            {
                // Only products that pass the vehicle's cargo check get a box, so the list can be
                // empty even when the building sells many products.
                if (v.HasCargo(p.path, true))
                {
                    RectTransform newProductBox = Instantiate(GameController.getInstance().sellGenericProductBox);
                    newProductBox.SetParent(content.GetComponent<RectTransform>());

                    newProductBox.GetComponent<RectTransform>().localScale = Vector3.one;
                    newProductBox.GetComponent<RectTransform>().localPosition = Vector3.zero;

                    ProductDealerBoxSell pdbs = newProductBox.GetComponent<ProductDealerBoxSell>();
                    // Gives the box a reference back to this component.
                    pdbs.gSell = this;
                    pdbs.product = p;
                    pdbs.boxType = boxType;
                    pdbs.building = building;
                    pdbs.buildingProduct = building.GetProduct(p);
                    pdbs.Init();

                    newProductBox.gameObject.SetActive(true);
                }
            }
        }
        if(content.GetComponent<RectTransform>().childCount == 0)
        {
            noContent.SetActive(true);
        }
        else
        {
            noContent.SetActive(false);
        }
    }
    /// <summary>
    /// Removes one box and refreshes the empty-list panel; detaching the box makes childCount drop
    /// immediately instead of after the deferred Destroy.
    /// </summary>
    public void Dest(GameObject go)
    {
        Destroy(go);
        go.transform.SetParent(null);
        if (content.GetComponent<RectTransform>().childCount == 0)
        {
            noContent.SetActive(true);
        }
        else
        {
            noContent.SetActive(false);
        }
    }
}
