using UnityEngine;
using UnityEngine.UI;

// One cargo row (HUD inventory, map vehicle info): the product's icon and its amount text.
public class InventoryItem : MonoBehaviour
{
	public Text label;
	public Image icon;

	public FarmProduct farmProduct;
	public string farmProductFill;

	public void RefreshBox ()
	{
		icon.sprite = SpritesAtlas.GetInstance ().GetSprite (farmProduct.iconAtlasName, farmProduct.iconName);
		label.text = farmProductFill;
	}
}
