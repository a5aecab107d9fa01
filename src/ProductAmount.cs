using UnityEngine;
using UnityEngine.UI;

// One product row of a building: icon, name and the stored amount.
public class ProductAmount : MonoBehaviour
{
	public Image icon;
	public Text label;
	public Text amount;

	public FarmBuilding building;
	public FarmProduct product;

	public void RefreshRow (bool withIcon)
	{
		if (withIcon) {
			icon.sprite = SpritesAtlas.GetInstance ().GetSprite (product.iconAtlasName, product.iconName);
			label.text = product.productName;
		}
		amount.text = building.GetProduct (product).amount.ToString ();
	}
}
