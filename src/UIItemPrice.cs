/*
 * Shows a product's name, its sell price at a sell point, and an arrow comparing the current price
 * with the last one. When the sell point has no entry for the product, the price text is left
 * unchanged and no arrow is shown.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIItemPrice : MonoBehaviour
{
    public FarmSellPoint sellPoint;
    public FarmProduct product;
    public Text productTxt;
    public Text priceTxt;

    // Panel Right arrows
    public GameObject upIcon;
    public GameObject equalIcon;
    public GameObject downIcon;

    public void Refresh()
    {
        productTxt.text = product.productName.ToUpper();
        FarmSellPoint.FarmSellPointProduct fspp = sellPoint.GetSellProduct(product);
        if (fspp != null)
            priceTxt.text = fspp.GetSellPrice().ToString();


        // All three arrows are hidden first, so at most one of them is visible after the
        // comparison.
        upIcon.SetActive(false);
        equalIcon.SetActive(false);
        downIcon.SetActive(false);

        if (fspp != null)
        {
            if (fspp.currentPrice < fspp.lastPrice)
            {
                downIcon.SetActive(true);
            }
            else if (fspp.currentPrice > fspp.lastPrice)
            {
                upIcon.SetActive(true);
            }
            else
            {
                equalIcon.SetActive(true);
            }
        }
    }
}
