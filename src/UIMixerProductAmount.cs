/*
 * Shows a product's icon and name with an amount; Init fills all three, and Set rewrites only the
 * amount text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMixerProductAmount : MonoBehaviour {

    public Text label;
    public Text value;
    public Image icon;

    public void Init(FarmProduct product, int amount=0)
    {
        icon.sprite = SpritesAtlas.GetInstance().GetSprite(product.iconAtlasName, product.iconName);
        label.text = product.productName;
        Set(amount);
    }

    public void Set(int amount, int maxAmount=-1)
    {
        value.text = amount.ToString();
        // The default -1 leaves out the limit: Set(3) shows 3 and Set(3, 10) shows 3/10.
        if(maxAmount>-1)
            value.text += "/" + maxAmount.ToString();
    }
}
