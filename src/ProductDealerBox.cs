/*
 * Drives one product row in a store or farm panel, moving the product between the player's active
 * vehicle and either the coin store or a farm building. Enabling the row registers a slider
 * listener, calls Refresh and subscribes to vehicle capacity events. Refresh and the capacity
 * events both run a range method that sets the slider bounds and fills tmpProduct with the
 * vehicle's current cargo of this product. That range method then calls UpdateSlider to redraw the
 * tooltip and prices. The button handlers (buy, sell, load, unload) clamp the slider amount,
 * change the cargo, rerun the range method and then save vehicles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ProductDealerBox : MonoBehaviour
{
	public enum BoxType
	{
		STORE,
		FARM,
		/// <summary>
		/// An alias with the same value as STORE, so every check against BoxType.STORE also matches
		/// a COIN_STORE box.
		/// </summary>
		COIN_STORE = STORE
	}

	public BoxType boxType;
	public FarmProduct product;
	public GameObject buyButton;
	public GameObject sellButton;
	public GameObject loadButton;
	public GameObject unloadButton;
	public GameObject instockObject;
	public Text instockText;
	public Text productName;
	public Image productIcon;
	public Text buyPrice;
	public Text sellPrice;
	public Slider slider;
	public Text tooltip;
	public GameObject overlay;
	[HideInInspector]
	public BuildingProduct buildingProduct;
	[HideInInspector]
	public FarmBuilding building;
	/// <summary>
	/// Snapshot of the vehicle's cargo of this product, taken by the range methods; isNull set to
	/// true means the vehicle carries none of it.
	/// </summary>
	private CargoProduct tmpProduct;
	/// <summary>
	/// The amount BuyProduct passed to the payment call, kept so purchaseSuccessful adds that many
	/// units to the vehicle.
	/// </summary>
	private float buyNum;

	private void Awake()
	{
		// Listeners are cleared before adding, so each button ends up with exactly one handler
		// however often Awake runs.
		buyButton.GetComponent<Button>().onClick.RemoveAllListeners();
		buyButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			BuyProduct();
		});
		sellButton.GetComponent<Button>().onClick.RemoveAllListeners();
		sellButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			SellProduct();
		});
		// Load and unload buttons are optional; Unity's implicit bool conversion skips them when
		// unassigned.
		if (loadButton)
		{
			loadButton.GetComponent<Button>().onClick.RemoveAllListeners();
			loadButton.GetComponent<Button>().onClick.AddListener(delegate
			{
				LoadProduct();
			});
		}
		if (unloadButton)
		{
			unloadButton.GetComponent<Button>().onClick.RemoveAllListeners();
			unloadButton.GetComponent<Button>().onClick.AddListener(delegate
			{
				UnloadProduct();
			});
		}
	}

	private void OnEnable()
	{
		slider.onValueChanged.RemoveAllListeners();
		slider.onValueChanged.AddListener(delegate(float v)
		{
			UpdateSlider(v);
		});
		// Refresh runs before the event subscription, so the row is drawn once for the current
		// vehicle before any capacity change arrives.
		Refresh();
		if (boxType == BoxType.FARM)
		{
			EventsManager.OnVehicleCapacityChange += UpdateFarmSliderRange;
		}
		else
		{
			EventsManager.OnVehicleCapacityChange += UpdateSliderRange;
			// With an active vehicle, the null argument fails the guard in UpdateSliderRange and
			// the call returns at once. It only redraws the empty state when no vehicle is active.
			UpdateSliderRange(null);
		}
	}

	private void OnDisable()
	{
		// The handler removed here has to match the one OnEnable added for the same boxType.
		if (boxType == BoxType.FARM)
		{
			EventsManager.OnVehicleCapacityChange -= UpdateFarmSliderRange;
		}
		else
		{
			EventsManager.OnVehicleCapacityChange -= UpdateSliderRange;
		}
	}

	public void Refresh()
	{
		// The name is resolved through a delegate, so the localization component can re-run it
		// when the string is refreshed.
		productName.GetComponent<TextLocalization>().refreshString = () => Language.GetMD5(product.productName.ToUpper());
		productIcon.sprite = SpritesAtlas.GetInstance().GetSprite(product.iconAtlasName, product.iconName);
		if (boxType == BoxType.FARM)
		{
			instockObject.SetActive(true);
			buyButton.SetActive(false);
			sellButton.SetActive(false);
			if (Player.GetInstance().GetActiveVehicle() != null)
			{
				// Load and unload are switched on together here, but UpdateFarmSliderRange below
				// sets loadButton again from the building stock and unloadButton from the cargo,
				// so those calls decide the final state.
				if (Player.GetInstance().GetActiveVehicle().CanPickup(product))
				{
					unloadButton.SetActive(true);
					loadButton.SetActive(true);
				}
				else
				{
					unloadButton.SetActive(false);
					loadButton.SetActive(false);
				}
			}
			else
			{
				unloadButton.SetActive(false);
				loadButton.SetActive(false);
			}
			UpdateFarmSliderRange(Player.GetInstance().GetActiveVehicle());
		}
		else
		{
			instockObject.SetActive(false);
			UpdateSliderRange(Player.GetInstance().GetActiveVehicle());
			if (Player.GetInstance().GetActiveVehicle() != null)
			{
				if (Player.GetInstance().GetActiveVehicle().CanPickup(product))
				{
					buyButton.SetActive(true);
					sellButton.SetActive(true);
				}
				else
				{
					buyButton.SetActive(false);
					sellButton.SetActive(false);
				}
				// Store rows may lack the farm buttons; both must be assigned before either is
				// hidden.
				if (unloadButton && loadButton)
				{
					unloadButton.SetActive(false);
					loadButton.SetActive(false);
				}
			}
			else
			{
				if (unloadButton && loadButton)
				{
					unloadButton.SetActive(false);
					loadButton.SetActive(false);
				}
				buyButton.SetActive(false);
				sellButton.SetActive(false);
			}
		}
	}

	private void UpdateFarmSliderRange(FarmEquipment equipment)
	{
		// Ignores capacity events from equipment other than the active vehicle. When no vehicle is
		// active, every call passes.
		if (Player.GetInstance().GetActiveVehicle() != null && equipment != Player.GetInstance().GetActiveVehicle())
		{
			return;
		}
		tmpProduct = default(CargoProduct);
		tmpProduct.isNull = true;
		slider.minValue = 0f;
		if (buildingProduct != null)
		{
			// The stock label and load button reflect the building's amount; load is only offered
			// while the stock is above zero.
			instockText.text = buildingProduct.amount.ToString();
			if (buildingProduct.amount > 0)
			{
				loadButton.SetActive(true);
			}
			else
			{
				loadButton.SetActive(false);
			}
		}
		if (Player.GetInstance().GetActiveVehicle() != null)
		{
			if (overlay != null)
			{
				overlay.SetActive(false);
			}
			if (Player.GetInstance().GetActiveVehicle().HasCargo(product.path, true))
			{
				CargoProduct cargo = Player.GetInstance().GetActiveVehicle().GetCargo(product.path);
				tmpProduct = cargo;
				int toolProductAmount = 0;
				// If several connected tools report a positive productAmount, the last one in the
				// list wins. For example, tools with 0, 40 and 25 give 25.
				if (Player.GetInstance().GetActiveVehicle().connectedChildren.Count > 0)
				{
					foreach (FieldTool connectedChild in Player.GetInstance().GetActiveVehicle().connectedChildren)
					{
						if (connectedChild.vehicleObject.productAmount > 0)
						{
							toolProductAmount = connectedChild.vehicleObject.productAmount;
						}
					}
				}
				if (toolProductAmount > 0)
				{
					slider.maxValue = toolProductAmount;
				}
				else
				{
					// The slider counts the total this product would have on the vehicle: free
					// capacity in units plus what is already loaded. With capacity 30, weight 2
					// and 5 loaded, the max is FloorToInt(15 + 5) = 20 and the value starts at 5.
					slider.maxValue = Mathf.FloorToInt(Player.GetInstance().GetActiveVehicle().GetCurrentCapacity() / product.weight + cargo.amount);
				}
				slider.value = cargo.amount;
				unloadButton.SetActive(true);
			}
			else
			{
				int toolProductAmount = 0;
				if (Player.GetInstance().GetActiveVehicle().connectedChildren.Count > 0)
				{
					foreach (FieldTool connectedChild in Player.GetInstance().GetActiveVehicle().connectedChildren)
					{
						if (connectedChild.vehicleObject.productAmount > 0)
						{
							toolProductAmount = connectedChild.vehicleObject.productAmount;
						}
					}
				}
				if (toolProductAmount > 0)
				{
					slider.maxValue = toolProductAmount;
				}
				else
				{
					// With none of this product on board, the max is just free capacity over
					// weight. For example, capacity 50 and weight 3 give 16.
					slider.maxValue = Mathf.FloorToInt(Player.GetInstance().GetActiveVehicle().GetCurrentCapacity() / product.weight);
				}
				slider.value = 0f;
				unloadButton.SetActive(false);
			}
		}
		else
		{
			if (overlay != null)
			{
				overlay.SetActive(true);
			}
			// No vehicle: the overlay covers the row and the slider collapses to 0..0.
			slider.maxValue = 0f;
			slider.value = 0f;
		}
		// Redraws the tooltip and, for store rows, the prices from the final slider value.
		UpdateSlider(slider.value);
	}

	private void UpdateSliderRange(FarmEquipment equipment)
	{
		if (Player.GetInstance().GetActiveVehicle() != null && equipment != Player.GetInstance().GetActiveVehicle())
		{
			return;
		}
		tmpProduct = default(CargoProduct);
		tmpProduct.isNull = true;
		slider.minValue = 0f;
		if (Player.GetInstance().GetActiveVehicle() != null)
		{
			if (overlay != null)
			{
				overlay.SetActive(false);
			}
			if (Player.GetInstance().GetActiveVehicle().HasCargo(product.path, true))
			{
				CargoProduct cargo = Player.GetInstance().GetActiveVehicle().GetCargo(product.path);
				tmpProduct = cargo;
				int toolProductAmount = 0;
				if (Player.GetInstance().GetActiveVehicle().connectedChildren.Count > 0)
				{
					foreach (FieldTool connectedChild in Player.GetInstance().GetActiveVehicle().connectedChildren)
					{
						if (connectedChild.vehicleObject.productAmount > 0)
						{
							toolProductAmount = connectedChild.vehicleObject.productAmount;
						}
					}
				}
				if (toolProductAmount > 0)
				{
					slider.maxValue = toolProductAmount;
				}
				else
				{
					slider.maxValue = Mathf.FloorToInt(Player.GetInstance().GetActiveVehicle().GetCurrentCapacity() / product.weight + cargo.amount);
				}
				slider.value = cargo.amount;
				// Buying is only the part above current cargo and selling only the part up to it.
				// With cargo 5 and slider 8, the row buys 3 and sells 5.
				int buyAmount = (int)slider.value - cargo.amount;
				if (buyAmount < 0)
				{
					buyAmount = 0;
				}
				// These price texts are not divided by unit_pack; for STORE rows, UpdateSlider at
				// the end overwrites them with the per-pack values.
				buyPrice.text = (buyAmount * product.coinPrice).ToString();
				int sellAmount = (int)slider.value;
				if (sellAmount > cargo.amount)
				{
					sellAmount = cargo.amount;
				}
				if (sellPrice != null)
				{
					sellPrice.text = (sellAmount * product.sellCoinPrice).ToString();
				}
				if (sellButton != null)
				{
					sellButton.SetActive(true);
				}
			}
			else
			{
				slider.value = 0f;
				int toolProductAmount = 0;
				if (Player.GetInstance().GetActiveVehicle().connectedChildren.Count > 0)
				{
					foreach (FieldTool connectedChild in Player.GetInstance().GetActiveVehicle().connectedChildren)
					{
						if (connectedChild.vehicleObject.productAmount > 0)
						{
							toolProductAmount = connectedChild.vehicleObject.productAmount;
						}
					}
				}
				if (toolProductAmount > 0)
				{
					slider.maxValue = toolProductAmount;
				}
				else
				{
					slider.maxValue = Mathf.FloorToInt(Player.GetInstance().GetActiveVehicle().GetCurrentCapacity() / product.weight);
				}
				buyPrice.text = (slider.value * product.coinPrice).ToString();
				if (sellButton != null)
				{
					sellButton.SetActive(false);
				}
			}
		}
		else
		{
			if (overlay != null)
			{
				overlay.SetActive(true);
			}
			slider.maxValue = 0f;
			slider.value = 0f;
			buyPrice.text = (slider.value * product.coinPrice).ToString();
			sellPrice.text = (slider.value * product.sellCoinPrice).ToString();
		}
		UpdateSlider(slider.value);
	}

	private void UpdateSlider(float value)
	{
		// The tooltip rounds the slider down to a whole multiple of unit_pack. With value 27 and
		// unit_pack 10, it shows 20.
		tooltip.text = (Mathf.FloorToInt(value / product.unit_pack) * product.unit_pack).ToString();
		if (boxType == BoxType.STORE)
		{
			if (!tmpProduct.isNull)
			{
				int buyAmount = (int)slider.value - tmpProduct.amount;
				if (buyAmount < 0)
				{
					buyAmount = 0;
				}
				int sellAmount = (int)slider.value;
				if (sellAmount > tmpProduct.amount)
				{
					sellAmount = tmpProduct.amount;
				}
				// Integer arithmetic: multiplying first, then dividing by unit_pack, drops any
				// remainder. With buyAmount 12, coinPrice 5 and unit_pack 10, the row shows 60 /
				// 10 = 6 coins.
				int buyCoins = buyAmount * product.coinPrice / product.unit_pack;
				int sellCoins = sellAmount * product.sellCoinPrice / product.unit_pack;
				buyPrice.text = buyCoins.ToString();
				sellPrice.text = sellCoins.ToString();
			}
			else
			{
				// With no cargo of this product, the whole slider value is priced for both buying
				// and selling.
				int buyCoins = Mathf.FloorToInt(slider.value * product.coinPrice / product.unit_pack);
				int sellCoins = Mathf.FloorToInt(slider.value * product.sellCoinPrice / product.unit_pack);
				buyPrice.text = buyCoins.ToString();
				sellPrice.text = sellCoins.ToString();
			}
		}
	}

	private void LoadProduct()
	{
		if (Player.GetInstance().GetActiveVehicle() != null)
		{
			// The target amount is clamped in turn: minus the existing cargo, by free vehicle
			// capacity, by the building stock, and, when a tool is attached, by the tool amount
			// minus all cargo already carried.
			int amount = (int)slider.value;
			if (!tmpProduct.isNull)
			{
				amount -= tmpProduct.amount;
				if (amount < 0)
				{
					amount = 0;
				}
			}
			if ((float)(amount * product.weight) > Player.GetInstance().GetActiveVehicle().GetCurrentCapacity())
			{
				amount = Mathf.FloorToInt(Player.GetInstance().GetActiveVehicle().GetCurrentCapacity() / product.weight);
			}
			if (amount > buildingProduct.amount)
			{
				amount = buildingProduct.amount;
			}
			int toolProductAmount = 0;
			if (Player.GetInstance().GetActiveVehicle().connectedChildren.Count > 0)
			{
				foreach (FieldTool connectedChild in Player.GetInstance().GetActiveVehicle().connectedChildren)
				{
					if (connectedChild.vehicleObject.productAmount > 0)
					{
						toolProductAmount = connectedChild.vehicleObject.productAmount;
					}
				}
			}
			if (toolProductAmount > 0)
			{
				int cargoAmount = 0;
				List<CargoProduct> cargoAll = Player.GetInstance().GetActiveVehicle().GetCargoAll();
				foreach (CargoProduct item in cargoAll)
				{
					cargoAmount += item.amount;
				}
				// Sums every cargo type on the vehicle, not only this product, against the tool
				// limit. With a limit of 40 and 30 loaded, at most 10 more fit.
				if (amount > toolProductAmount - cargoAmount)
				{
					amount = toolProductAmount - cargoAmount;
				}
			}
			// The stock is reduced and the building event raised before AddCargo, even when the
			// clamped amount is zero.
			buildingProduct.amount -= amount;
			EventsManager.GetInstance().BuildingCapacityChanged(building);
			if (amount > 0)
			{
				Player.GetInstance().GetActiveVehicle().AddCargo(product, amount);
			}
		}
		// Redraws the row whether or not a vehicle was active.
		UpdateFarmSliderRange(Player.GetInstance().GetActiveVehicle());
		// Save failures are reported through the error manager and swallowed, so the cargo change
		// stays in memory and the UI keeps running.
		try
		{
			VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
		}
		catch (IOException ex)
		{
			ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error", ex.Message + " in ProductDealerBox.LoadProduct", ex.StackTrace);
		}
		catch (Exception ex)
		{
			ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error", ex.Message + " in ProductDealerBox.LoadProduct", ex.StackTrace);
		}
	}

	private void UnloadProduct()
	{
		if (Player.GetInstance().GetActiveVehicle() != null)
		{
			// Unlike load, the whole slider value is unloaded, not the difference from current
			// cargo.
			int amount = (int)slider.value;
			// Animal products are capped by the shed's free space for that animal type. A result
			// of zero shows the no-space popup, and RemoveCargo is still called with zero.
			if (product.GetType().ToString() == "FarmAnimal")
			{
				if (amount > ((CowShedBuilding)building).GetAvaiableCapacity((FarmAnimal)product))
				{
					amount = ((CowShedBuilding)building).GetAvaiableCapacity((FarmAnimal)product);
				}
				if (amount == 0)
				{
					BuildingPopup.GetInstance().ShowNoAnimalSpacePopup();
				}
			}
			else if (amount > Mathf.FloorToInt(building.GetAvaiableCapacity() / product.weight))
			{
				amount = Mathf.FloorToInt(building.GetAvaiableCapacity() / product.weight);
			}
			// RemoveCargo's return value is what the building receives.
			amount = Player.GetInstance().GetActiveVehicle().RemoveCargo(product.path, amount);
			buildingProduct.amount += amount;
			EventsManager.GetInstance().BuildingCapacityChanged(building);
		}
		UpdateFarmSliderRange(Player.GetInstance().GetActiveVehicle());
		try
		{
			VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
		}
		catch (IOException ex)
		{
			ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error", ex.Message + " in ProductDealerBox.UnloadProduct", ex.StackTrace);
		}
		catch (Exception ex)
		{
			ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error", ex.Message + " in ProductDealerBox.UnloadProduct", ex.StackTrace);
		}
	}

	private void SellProduct()
	{
		if (Player.GetInstance().GetActiveVehicle() != null)
		{
			int amount = (int)slider.value;
			// The sell amount is capped at the cargo held. When tmpProduct is null the raw slider
			// value goes to RemoveCargo, and coins are paid on the amount it reports removed.
			if (!tmpProduct.isNull && amount > tmpProduct.amount)
			{
				amount = tmpProduct.amount;
			}
			int removedAmount = Player.GetInstance().GetActiveVehicle().RemoveCargo(product.path, amount);
			// Coins are paid per pack with integer division. With sellCoinPrice 4, 25 removed and
			// unit_pack 10, the player gets 100 / 10 = 10.
			MGPaymentSystem.getInstance().addCoins(product.sellCoinPrice * removedAmount / product.unit_pack);
		}
		UpdateSliderRange(Player.GetInstance().GetActiveVehicle());
		try
		{
			VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
		}
		catch (IOException ex)
		{
			ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error", ex.Message + " in ProductDealerBox.SellProduct", ex.StackTrace);
		}
		catch (Exception ex)
		{
			ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error", ex.Message + " in ProductDealerBox.SellProduct", ex.StackTrace);
		}
	}

	private void BuyProduct()
	{
		if (Player.GetInstance().GetActiveVehicle() != null)
		{
			// Buying uses the same clamps as loading, except there is no building stock limit.
			int amount = (int)slider.value;
			if (!tmpProduct.isNull)
			{
				amount -= tmpProduct.amount;
				if (amount < 0)
				{
					amount = 0;
				}
			}
			if ((float)(amount * product.weight) > Player.GetInstance().GetActiveVehicle().GetCurrentCapacity())
			{
				amount = Mathf.FloorToInt(Player.GetInstance().GetActiveVehicle().GetCurrentCapacity() / product.weight);
			}
			int toolProductAmount = 0;
			if (Player.GetInstance().GetActiveVehicle().connectedChildren.Count > 0)
			{
				foreach (FieldTool connectedChild in Player.GetInstance().GetActiveVehicle().connectedChildren)
				{
					if (connectedChild.vehicleObject.productAmount > 0)
					{
						toolProductAmount = connectedChild.vehicleObject.productAmount;
					}
				}
			}
			if (toolProductAmount > 0)
			{
				int cargoAmount = 0;
				List<CargoProduct> cargoAll = Player.GetInstance().GetActiveVehicle().GetCargoAll();
				foreach (CargoProduct item in cargoAll)
				{
					cargoAmount += item.amount;
				}
				if (amount > toolProductAmount - cargoAmount)
				{
					amount = toolProductAmount - cargoAmount;
				}
			}
			buyNum = amount;
			if (buyNum > 0f)
			{
				// The pack count uses integer division before the float cast. With amount 25 and
				// unit_pack 10, two packs are requested. Cargo is not added here; that happens in
				// purchaseSuccessful.
				MGPaymentSystem.getInstance().buyItem((Inapp)product, Mathf.FloorToInt((float)(amount / product.unit_pack)), base.gameObject, -1, 1f);
			}
		}
		UpdateSliderRange(Player.GetInstance().GetActiveVehicle());
		try
		{
			VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
		}
		catch (IOException ex)
		{
			ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error", ex.Message + " in ProductDealerBox.BuyProduct", ex.StackTrace);
		}
		catch (Exception ex)
		{
			ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error", ex.Message + " in ProductDealerBox.BuyProduct", ex.StackTrace);
		}
	}

	private void purchaseSuccessful()
	{
		// Adds buyNum units, the count saved in BuyProduct, only if a vehicle is still active.
		if (Player.GetInstance().GetActiveVehicle() != null && buyNum > 0f)
		{
			Player.GetInstance().GetActiveVehicle().AddCargo(product, (int)buyNum);
		}
	}

	private void purchaseFailed()
	{
	}
}
