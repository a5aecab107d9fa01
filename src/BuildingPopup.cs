/*
 * Keeps the building and optional product list from the last button event in shared fields, so the
 * button's OpenBuilding, routed back through EventsManager, opens the panel for that same building
 * with that list. Event handlers are attached only while the component is enabled, and handlers
 * that receive a player act only for the local MgNetworkPlayer. A field purchase goes through a
 * two-choice dialog and then the local player's BuyItem.
 */
using System.Collections.Generic;
using UnityEngine;

// The building panel. Closing it gives the HUD back (EventsManager.HideBuildingPopup).
// A building's button opens it: a shop (a building with sellProducts) buys and sells for coins,
// a farm building loads into the vehicle and unloads from it.
public class BuildingPopup : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; GetInstance returns null before that.
	/// </summary>
	private static BuildingPopup _instance = null;

	public Animator noAnimalSpacePopup;
	public GameObject buildingButton;
	public UIGenericBuy genericBuy;
	public UIGenericSell genericSell;

	private FarmBuilding building;
	private List<FarmProduct> products;
	private FarmField offeredField;

	public static BuildingPopup GetInstance ()
	{
		return _instance;
	}

	void Awake ()
	{
		_instance = this;
	}

	void OnEnable ()
	{
		EventsManager.OnShowBuildingButtonAction += ShowButton;
		EventsManager.OnHideBuildingButtonAction += HideButton;
		EventsManager.OnShowBuildingUnloadAction += ShowUnloadButton;
		EventsManager.OnHideBuildingUnloadAction += HideUnloadButton;
		EventsManager.OnShowBuildingLoadPopupAction += ShowLoadPopup;
		EventsManager.OnShowBuildingPopupAction += ShowPopup;
		EventsManager.OnShowFieldPopupAction += ShowFieldPopup;
	}

	void OnDisable ()
	{
		EventsManager.OnShowBuildingButtonAction -= ShowButton;
		EventsManager.OnHideBuildingButtonAction -= HideButton;
		EventsManager.OnShowBuildingUnloadAction -= ShowUnloadButton;
		EventsManager.OnHideBuildingUnloadAction -= HideUnloadButton;
		EventsManager.OnShowBuildingLoadPopupAction -= ShowLoadPopup;
		EventsManager.OnShowBuildingPopupAction -= ShowPopup;
		EventsManager.OnShowFieldPopupAction -= ShowFieldPopup;
	}

	void ShowButton (FarmBuilding b, bool isGeneric, MgNetworkPlayer player)
	{
		// Other players' trigger events are ignored; the button gets no product list, so the panel
		// falls back to the building's own products.
		if (player == MgNetworkPlayer.GetInstance ()) {
			ShowUnloadButton (b, null);
		}
	}

	void HideButton (FarmBuilding b, MgNetworkPlayer player)
	{
		HideUnloadButton (b);
	}

	void ShowUnloadButton (FarmBuilding b, List<FarmProduct> list)
	{
		building = b;
		products = list;
		buildingButton.SetActive (true);
	}

	void HideUnloadButton (FarmBuilding b)
	{
		// Only the building that last showed the button can hide it, so leaving an earlier
		// building's trigger does not hide a newer building's button.
		if (b == building) {
			buildingButton.SetActive (false);
		}
	}

	// The building button.
	public void OpenBuilding ()
	{
		EventsManager.GetInstance ().ShowBuildingPopup (building, MgNetworkPlayer.GetInstance ());
	}

	void ShowLoadPopup (FarmBuilding b, List<FarmProduct> list, bool isGeneric)
	{
		ShowUnloadButton (b, list);
		// Shows the button with the given list, then opens the panel at once.
		OpenBuilding ();
	}

	void ShowPopup (FarmBuilding b, MgNetworkPlayer player)
	{
		if (player != MgNetworkPlayer.GetInstance ()) {
			return;
		}
		// The list from ShowLoadPopup is used only for that same building; otherwise a new copy of
		// sellProducts is made, so adding to it below leaves the building's array as it is.
		List<FarmProduct> list = b == building && products != null ? products : new List<FarmProduct> (b.sellProducts);
		// A building that sells nothing and was given no list shows the farmProduct of each of its
		// buildingProducts instead.
		if (b.sellProducts.Length == 0 && list.Count == 0) {
			foreach (BuildingProduct bp in b.buildingProducts) {
				list.Add (bp.farmProduct);
			}
		}
		// Any sellProducts make it a coin shop; otherwise it is a farm box for loading and
		// unloading.
		ProductDealerBox.BoxType type = b.sellProducts.Length > 0 ? ProductDealerBox.BoxType.COIN_STORE : ProductDealerBox.BoxType.FARM;
		genericBuy.gameObject.SetActive (true);
		genericBuy.GeneratePopup (b, list, type);
		genericSell.GeneratePopup (b, list, type);
		// Switching it off and on makes genericSell run its disable and enable handlers again
		// after the new popup is built, even when it was already active.
		genericSell.gameObject.SetActive (false);
		genericSell.gameObject.SetActive (true);
		GetComponent<Animator> ().SetBool ("Open", true);
	}

	// A field for sale (FieldActivator, the map's field row): offered for its coinPrice; bought, it is unlocked.
	void ShowFieldPopup (FarmField field, MgNetworkPlayer player)
	{
		if (player != MgNetworkPlayer.GetInstance ()) {
			return;
		}
		offeredField = field;
		UITwoChoiceDialog.Show (BuyField, null, "Buy this field for " + field.coinPrice + " coins?", "BUY", "NO");
	}

	void BuyField ()
	{
		MgNetworkPlayer.OnPurchaseSucces += FieldBought;
		// FieldBought is attached only around this call, so it reacts only to a success reported
		// while BuyItem runs; -1 is the same vehicle id that Inapp uses as its default.
		MgNetworkPlayer.GetInstance ().BuyItem (offeredField, 1, -1);
		MgNetworkPlayer.OnPurchaseSucces -= FieldBought;
	}

	void FieldBought (Inapp item)
	{
		// Marks the field unlocked, then FieldChange tells listeners to refresh it.
		offeredField.IsUnlocked = true;
		EventsManager.GetInstance ().FieldChange (offeredField);
	}

	public void ShowNoAnimalSpacePopup ()
	{
		noAnimalSpacePopup.SetBool ("Open", true);
	}

	public void ClosePopup ()
	{
		GetComponent<Animator> ().SetBool ("Open", false);
		// The closed panel's boxes stop listening until it opens again.
		genericBuy.gameObject.SetActive (false);
		genericSell.gameObject.SetActive (false);
		EventsManager.GetInstance ().HideBuildingPopup (MgNetworkPlayer.GetInstance ());
	}
}
