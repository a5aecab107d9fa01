/*
 * Shows a farm building on the map: Build creates one product row per building product and sets
 * the icon and fill label, then Refresh updates those rows by index and resets the label.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class MapItemFarmBuilding : MapItem
{
	public RectTransform productRow;
	public RectTransform itemsList;
	public Text fillLabel;
	/// <summary>
	/// Filled by Build in product order, so Refresh can match entries to buildingProducts by index.
	/// </summary>
	List<ProductAmount> mAmounts = new List<ProductAmount>();
	public MapItemFarmBuilding()
	{
	}	
	public override void Build()
	{
		base.Build();

		foreach(BuildingProduct item in iconPoint.farmBuilding.buildingProducts)
		{
			RectTransform row = GameObject.Instantiate(productRow);
			row.SetParent(itemsList);
			row.localScale = Vector3.one;
			row.localPosition = Vector3.zero;

			ProductAmount pr = row.GetComponent<ProductAmount>();
			mAmounts.Add(pr);

			pr.building = this.iconPoint.farmBuilding;
			pr.product = item.farmProduct;
			pr.RefreshRow(true);
		}

		icon.sprite = SpritesAtlas.GetInstance().GetSprite("icons_atlas", iconPoint.farmBuilding.iconName);
		// A fill of 0.4 shows "1%" instead of rounding to "0%"; 37.6 shows "38%"; exactly 0 shows
		// "0%".
		if (this.iconPoint.farmBuilding.fill > 1 || this.iconPoint.farmBuilding.fill == 0)
			fillLabel.text = Mathf.RoundToInt(this.iconPoint.farmBuilding.fill).ToString()+"%";
		else
			fillLabel.text = "1%";
		iconPoint.Refresh();
	}
	public override void Refresh()
	{
		for (int i = 0; i < this.iconPoint.farmBuilding.buildingProducts.Count; i++)
		{
			// Products added after Build have no row here and are skipped.
			if (i < mAmounts.Count)
				mAmounts[i].RefreshRow(true);
		}
		if (this.iconPoint.farmBuilding.fill > 1 || this.iconPoint.farmBuilding.fill == 0)
			fillLabel.text = Mathf.RoundToInt(this.iconPoint.farmBuilding.fill).ToString()+"%";
		else
			fillLabel.text = "1%";
	}
}
