/*
 * Drives one product row of a dealer panel that moves goods into the player's active vehicle. A
 * COIN_STORE row buys them with coins; any other box type loads them from a farm building's stock.
 * Init picks the main button's action and fills the row, then Refresh sets the selected quantity q
 * to the most that fits the vehicle, the building stock and the coin balance. SetPlusMinusInterac
 * redraws the text, price and button states from q. Plus and Minus step q by packs, once per click
 * or repeatedly from Update while a button is held, and capacity events re-run Refresh while the
 * row is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ProductDealerBoxBuy : MonoBehaviour {

    public GameObject button;
    public GameObject buttonTextBuy;
    public GameObject buttonTextLoad;
    public Text productName;
    public Image productIcon;
    public Text price;

    public GameObject overlay;

    /// <summary>
    /// Chooses the flow: COIN_STORE buys with coins and any other value loads from the building;
    /// FARM also caps quantities at buildingProduct.amount.
    /// </summary>
    public ProductDealerBox.BoxType boxType;

    public FarmProduct product; 
	public BuildingProduct buildingProduct;
    /// <summary>
    /// Equipment in the active vehicle that holds this product, plus the index of that product in
    /// its cargo list, or -1 when no slot matches; both are refreshed in Init and after each
    /// purchase.
    /// </summary>
    private FarmEquipment tmpProdOwner;
    private int tmpProdIndex;

	public FarmBuilding building;
	// Buying UI Stuffs
	public Button plus;
	public Button minus;
	/// <summary>
	/// Per-click step for non-coin rows, set to product.unit_pack in Init.
	/// </summary>
	public int interval;
	public Text quantity;
	/// <summary>
	/// Selected quantity in product units; it is shown with product.unit and priced per whole pack.
	/// </summary>
	public int q;

	private float time;
	/// <summary>
	/// 1 while plus is held, -1 while minus is held and 0 otherwise; Update reads it to drive
	/// auto-repeat.
	/// </summary>
	private int direction;
	/// <summary>
	/// speedTime is how long the current hold has lasted; speed multiplies each step and is reset
	/// to 1 on release.
	/// </summary>
	private float speedTime;
	private int speed;
	private float buyNum;

	public float plusInterval;
	/// <summary>
	/// Seconds of holding before auto-repeat starts; also the frame-time threshold above which
	/// Update slows the ramp.
	/// </summary>
	public float plusScrollStart = 0.3f;
	public int power = 2;

	void Awake()
	{
		// Listeners are cleared before adding so the row never fires Plus or Minus twice per
		// click.
		plus.GetComponent<Button> ().onClick.RemoveAllListeners ();
		plus.GetComponent<Button> ().onClick.AddListener (() => Plus());
		minus.GetComponent<Button> ().onClick.RemoveAllListeners ();
		minus.GetComponent<Button> ().onClick.AddListener (() => Minus());	
	}

    public void Init()
    {
		// Cleared first because Init can run again on the same row and the action may switch
		// between buy and load.
		button.GetComponent<Button> ().onClick.RemoveAllListeners ();

        if (boxType == ProductDealerBox.BoxType.COIN_STORE)
        {
            button.GetComponent<Button>().onClick.AddListener(() => BuyProduct());
            this.buttonTextBuy.SetActive(true);
            this.buttonTextLoad.SetActive(false);
            this.price.gameObject.SetActive(true);
        }
        else
        {
			button.GetComponent<Button>().onClick.AddListener(() => LoadProduct());
			this.buttonTextLoad.SetActive(true);
			this.buttonTextBuy.SetActive(false);
			this.price.gameObject.SetActive (false);
        }

		Vehicle vehicle = Player.GetInstance().GetActiveVehicle();

        if (vehicle != null)
        {
			// Dim the row when the vehicle cannot carry the product, except fuel, which fills the
			// tank instead of cargo.
			if (!vehicle.CanPickup(this.product) && !product.isVehicleFuel)
			{
                overlay.SetActive(true);
            } else
            {
                overlay.SetActive(false);
            }

			tmpProdOwner = vehicle.GetProductOwner(product.path);
			tmpProdIndex = -1;
			if (tmpProdOwner) {
				for (int i = 0; i < tmpProdOwner.cargo.Count; i++) {
					if (tmpProdOwner.cargo[i].farmProductPath == product.path) {
						tmpProdIndex = i;
						break;
					}
				}
			}
        }
		interval = product.unit_pack;
		this.productIcon.sprite = SpritesAtlas.GetInstance().GetSprite(product.iconAtlasName, product.iconName);
		// The name is resolved through localization by the key Language.GetMD5 returns for the
		// upper-cased product name, evaluated whenever the text refreshes.
		this.productName.GetComponent<TextLocalization>().refreshString = (() => { return Language.GetMD5(product.productName.ToUpper()); });
        Refresh();
    }

    private void Refresh()
    {
        if (Player.GetInstance().GetActiveVehicle() != null)
        {
            // Start from free capacity; for cargo it is turned into units by weight, e.g. capacity
            // 500 and weight 2 give 250, while fuel capacity is used as is.
            q = GetVehicleCapacity();
            if (Player.GetInstance().GetActiveVehicle().CanPickup(this.product))
            {
				q = q / product.weight;
            }
			if (boxType == ProductDealerBox.BoxType.FARM && q > buildingProduct.amount) {
				q = buildingProduct.amount;
			}
			if (boxType == ProductDealerBox.BoxType.COIN_STORE)
            {
                if ((q / product.unit_pack) * product.coinPrice > MGPaymentSystem.getInstance().getCoins())
                {
                    // Cut q to what the coins buy in whole packs: with 250 coins, coinPrice 100
                    // and unit_pack 10, 250/100 is 2 packs, so q becomes 20.
                    q = (MGPaymentSystem.getInstance().getCoins() / product.coinPrice) * product.unit_pack;
                }
            }
        } else
        {
            q = 0;
        }
        if (q == 0)
        {
            button.SetActive(false);
        } else
        {
            button.SetActive(true);
        }
        SetPlusMinusInterac();
    }

    void OnEnable()
    {
        // Subscriptions live only while enabled and are paired with OnDisable, so hidden rows
        // ignore capacity and purchase events.
        EventsManager.OnVehicleCapacityChange += VehCapChang;
        EventsManager.OnBuildingCapacityChange += BuildCapChang;
        MgNetworkPlayer.OnPurchaseFailed += purchaseFailed;
        MgNetworkPlayer.OnPurchaseSucces += purchaseSuccessful;
		// Skip Refresh until Init has assigned a product, since Refresh reads product fields.
		if (product != null) {
			Refresh();
		}
    }

    void OnDisable()
    {
        EventsManager.OnVehicleCapacityChange -= VehCapChang;
        EventsManager.OnBuildingCapacityChange -= BuildCapChang;
        MgNetworkPlayer.OnPurchaseFailed -= purchaseFailed;
        MgNetworkPlayer.OnPurchaseSucces -= purchaseSuccessful;
    }



    void VehCapChang(FarmEquipment fq)
    {
		// Only the active vehicle or equipment hitched to it changes what this row can carry.
		if (fq == Player.GetInstance().GetActiveVehicle() || Player.GetInstance().GetActiveVehicle() != null && Player.GetInstance().GetActiveVehicle().connectedChildren.Contains(fq))
        {
            CapChang();
        }
    }

    void BuildCapChang(FarmBuilding fb)
    {
		if (fb == building)
        {
            CapChang();
        }
    }

    void CapChang()
    {
        Refresh();
    }

    private void SetPlusMinusInterac()
    {
		quantity.text = q + product.unit;
		if (boxType == ProductDealerBox.BoxType.FARM) {
			// FARM: plus stays enabled until q reaches the building stock or one more unit's
			// weight would exceed capacity.
			plus.GetComponent<Button> ().interactable = (q != buildingProduct.amount && !(((q * product.weight) + (product.weight)) > GetVehicleCapacity()));
        } else
        {
			// Other types: the next pack must be affordable and one more unit must fit; e.g. q 20,
			// unit_pack 10 and coinPrice 100 need 300 coins.
			plus.GetComponent<Button> ().interactable = ((q / product.unit_pack + 1) * product.coinPrice <= MGPaymentSystem.getInstance().getCoins() && !(((q * product.weight) + (product.weight)) > GetVehicleCapacity()));
        }
		if (boxType == ProductDealerBox.BoxType.FARM) {
			minus.GetComponent<Button>().interactable = q != 0;
		} else {
			minus.GetComponent<Button>().interactable = q != 0;
		}
		if (q == 0) {
			button.SetActive (false);
		} else {
			button.SetActive (true);
		}
		// Price counts whole packs only, by integer division: q 25 with unit_pack 10 and coinPrice
		// 100 shows 200.
		price.text = string.Empty + (q / product.unit_pack * product.coinPrice);
	}

	/// <summary>
	/// Free space for this product: cargo capacity if it can be picked up, fuel capacity for fuel,
	/// otherwise 0, which hides the button and disables plus.
	/// </summary>
	private int GetVehicleCapacity()
    {
		if (Player.GetInstance().GetActiveVehicle() == null)
		{
			return 0;
		}
		if (Player.GetInstance().GetActiveVehicle().CanPickup(this.product))
        {
			return Player.GetInstance().GetActiveVehicle().GetCurrentCapacity();
        } else if (product.isVehicleFuel)
        {
			return Player.GetInstance().GetActiveVehicle().GetFuelCapacity();
        }
		return 0;
    }
	private void Plus()
	{
		if (plus.GetComponent<Button> ().interactable) {
			if (boxType != ProductDealerBox.BoxType.COIN_STORE) {
				// Step by speed packs, trimmed so q never passes the building stock or the
				// vehicle's capacity in units.
				int step = Mathf.Min (interval * speed, buildingProduct.amount - q);
				step = Mathf.Min (step, GetVehicleCapacity() / product.weight - q);
				this.q += step;
			} else {
				int step = Mathf.Min (product.unit_pack * speed, GetVehicleCapacity () / product.weight - q);
                // Also trimmed to what coins allow, coins*unit_pack/coinPrice units, e.g.
                // 250*10/100 = 25.
                step = Mathf.Min(step, MGPaymentSystem.getInstance().getCoins() * product.unit_pack / product.coinPrice - q);
                this.q += step;
			}
			SetPlusMinusInterac();
		}
	}

	private void Minus()
	{
		if (minus.GetComponent<Button> ().interactable) {
			// Never subtract more than q, so q stays at or above 0.
			this.q -= Mathf.Min(product.unit_pack * speed, q);
			SetPlusMinusInterac ();
		}
	}

	void BuyProduct()
	{
		if (Player.GetInstance ().GetActiveVehicle () != null) {
			// Adjust to capacity
			int qn = q;
			// Re-clamp to capacity, which may have changed since q was last computed.
			if (qn * product.weight > GetVehicleCapacity()) {
				qn = Mathf.FloorToInt(GetVehicleCapacity() / product.weight);
			}

			// Adjust to planter
			int planterCapacity = 0;
			// A hitched tool with a nonzero productAmount caps the total load; if several have
			// one, the last in the list wins.
			if (Player.GetInstance().GetActiveVehicle().connectedChildren.Count > 0) {
				foreach (FieldTool ft in Player.GetInstance().GetActiveVehicle().connectedChildren) {
                    if (ft.vehicleObject.productAmount > 0) {
						planterCapacity = ft.vehicleObject.productAmount;
					}
				}
			}
			if (planterCapacity > 0) {
				int currentAmount = 0;
				// Cargo already aboard is summed and taken from that cap: cap 1000, 600 aboard and
				// weight 2 leave room for 200 units.
				List<CargoProduct> cp = Player.GetInstance().GetActiveVehicle().GetCargoAll();
				foreach (CargoProduct c in cp) {
					currentAmount += c.amount;

				}
				if (qn * product.weight > planterCapacity - currentAmount) {
					qn = (planterCapacity - currentAmount) / product.weight;
				}
			}
			buyNum = qn;
			if (buyNum > 0) {
				// Packs are qn / unit_pack in integer division before CeilToInt, so qn 25 with
				// unit_pack 10 charges for 2 packs; on a shortfall a notification is sent and
				// Refresh is skipped.
				if (Mathf.CeilToInt (qn / product.unit_pack) * product.coinPrice > MGPaymentSystem.getInstance ().getCoins ()) {
					MGNotifications.GetInstance ().SendNotification (MGNotifications.NotificationTypes.AI_NOMONEY, this.building, this.product);
					return;
				}
				// The request carries the pack count, the vehicle's network id as destination and
				// a price multiplier of 1.
				MgNetworkPlayer.GetInstance ().BuyItem (this.product, Mathf.CeilToInt (qn / product.unit_pack), (int)Player.GetInstance ().GetActiveVehicle ().GetComponent<NetworkIdentity> ().netId.Value, 1f);
            }
			// Locate the cargo slot again, since the purchase may have created it.
			tmpProdOwner = Player.GetInstance().GetActiveVehicle().GetProductOwner(product.path);
			tmpProdIndex = -1;
			if (tmpProdOwner != null) {
				for (int i = 0; i < tmpProdOwner.cargo.Count; i++) {
					if (tmpProdOwner.cargo[i].farmProductPath == product.path) {
						tmpProdIndex = i;
						break;
					}
				}
			}
        }
		Refresh ();
    }

    void purchaseSuccessful(Inapp inapp)
    {
        if (product == inapp)
        {
        }
    }

    void purchaseFailed(Inapp inapp)
    {
        if (product == inapp)
        {

        }
    }

    void LoadProduct() {
		if (Player.GetInstance ().GetActiveVehicle () != null) {
			// Adjust to capacity
			int qn = q;
			// Clamp to vehicle capacity and then to the stock held by the building.
			if (qn * product.weight > GetVehicleCapacity ()) {
				qn = Mathf.FloorToInt (GetVehicleCapacity () / product.weight);
			}
			if (qn > buildingProduct.amount) {
				qn = buildingProduct.amount;
			}
		
			if (qn * product.weight > GetVehicleCapacity()) {
				qn = GetVehicleCapacity () / product.weight;
			}

			if (qn > 0) {
				// Only the first seeder among the hitched tools is checked: if it holds a
				// different product, its first cargo entry goes back to the building before the
				// new product is loaded.
				foreach (FarmEquipment fe in Player.GetInstance().GetActiveVehicle().connectedChildren)
				{
					if (fe.GetComponent<ToolSeeder> () != null) {
						if (fe.cargo.Count > 0) {
							if (fe.cargo [0].farmProduct != product) {
								MgNetworkPlayer.GetInstance ().TransferFromVehicleToBuilding (Player.GetInstance ().GetActiveVehicle (), building, fe.cargo [0].farmProduct, fe.cargo [0].amount, true);
							}
						}
						break;
					}
				}
				MgNetworkPlayer.GetInstance ().TransferFromBuildingToVehicle (Player.GetInstance ().GetActiveVehicle (), building, product, qn, true);
			}
		}
		Refresh ();
    }

	public void IncreaseDown()
	{
		this.direction = 1;
	}

	/// <summary>
	/// Releasing resets the hold so the next press starts again at speed 1.
	/// </summary>
	public void IncreaseUp()
	{
		this.direction = 0;
		this.time = 0f;
		this.speedTime = 0;
		this.speed = 1;
	}

	public void DecreaseDown()
	{
		this.direction = -1;
	}

	public void DecreaseUp()
	{
		this.direction = 0;
		this.time = 0f;
		this.speedTime = 0;
		this.speed = 1;
	}

	void Update()
	{

		float dt = Time.deltaTime;
		// On long frames during the initial delay, time counts at a third, so one slow frame
		// cannot jump past plusScrollStart.
		if (Time.deltaTime > plusScrollStart && speedTime < plusScrollStart)
		{
			dt /= 3f;
		}

		if (direction == 1)
		{
			this.speedTime += dt;
			// speed = ceil(speedTime^power) + 1; with power 2, a 0.5 s hold gives 2 and a 1.5 s
			// hold gives 4 packs per step.
			this.speed = Mathf.CeilToInt(Mathf.Pow(speedTime, power)) + 1;
			this.time += dt;
			// Repeats only after the initial delay, then at most once per plusInterval.
			if (this.speedTime > plusScrollStart && this.time > this.plusInterval)
			{
				this.time = 0f;
				Plus();
			}
		}

		if (direction == -1)
		{
			this.speedTime += dt;
			this.speed = Mathf.CeilToInt(Mathf.Pow(speedTime, power)) + 1;
			this.time += dt;
			if (this.speedTime > plusScrollStart && this.time > this.plusInterval)
			{
				this.time = 0f;
				Minus();
			}
		}
	}
}
