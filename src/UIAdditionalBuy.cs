/*
 * Rebuilds the buy boxes each time the panel is enabled. Existing ProductDealerBoxBuyAdditional
 * children are destroyed, then one itemPrefab copy is made for each productsData entry and placed
 * under this RectTransform. Each copy gets the shared building and that entry's product and
 * upgrade, and its Init is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class UIAdditionalBuy : MonoBehaviour
{
    public RectTransform itemPrefab;

    public FarmBuilding building;

    [Serializable]
    public class ProductData
    {
        public FarmProduct product;
        public FarmProductUpgrade upgrade;
    }

    public List<ProductData> productsData = new List<ProductData>();

    public List<FarmProduct> productsList = new List<FarmProduct>();

    private void OnEnable()
    {
        ProductDealerBoxBuyAdditional[] boxes = gameObject.GetComponentsInChildren<ProductDealerBoxBuyAdditional>();
        foreach (ProductDealerBoxBuyAdditional box in boxes)
        {
            // Destroy takes effect at the end of the frame, so old and new boxes exist side by
            // side until then.
            Destroy(box.gameObject);
        }
        foreach (ProductData productData in productsData)
        {
            RectTransform newProdBuyBox = Instantiate(itemPrefab);
            // SetParent keeps the world position by default, so scale and local position are set
            // again afterwards.
            newProdBuyBox.SetParent(gameObject.GetComponent<RectTransform>());
            newProdBuyBox.GetComponent<RectTransform>().localScale = Vector3.one;
            newProdBuyBox.GetComponent<RectTransform>().localPosition = Vector3.one;
            ProductDealerBoxBuyAdditional newProdBuyBoxProductDealerBox = newProdBuyBox.GetComponent<ProductDealerBoxBuyAdditional>();
            newProdBuyBoxProductDealerBox.product = productData.product;
            newProdBuyBoxProductDealerBox.building = building;
            newProdBuyBoxProductDealerBox.upgrade = productData.upgrade;
            // The fields are assigned before Init is called.
            newProdBuyBoxProductDealerBox.Init();
        }
    }
}
