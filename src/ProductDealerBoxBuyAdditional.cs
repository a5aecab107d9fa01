/*
 * Drives one row of a panel that buys a product with coins straight into a farm building, charging
 * coinPrice times costMultiplayer per pack; it can also sell an upgrade tied to that product.
 * CheckBuildingCapacity is the central step. It works out free space, from a cow shed upgrade for
 * the Barn or from the building otherwise, clamps amount to that space and the coin balance, then
 * redraws quantity, price and buttons. Init, Plus, Minus, BuyProduct and building capacity events
 * all pass through it. BuyProduct only sends the request; the goods are added when the purchase
 * success event arrives.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ProductDealerBoxBuyAdditional : MonoBehaviour {

	public GameObject button;
	public GameObject buttonTextBuy;
	public Text productName;
	public Image productIcon;
	public Text price;
	public ProductDealerBox.BoxType boxType;
	public FarmProduct product; 
	public BuildingProduct buildingProduct;
	private FarmEquipment tmpProdOwner;
	private int tmpProdIndex;
	public FarmBuilding building;
	public FarmProductUpgrade upgrade;
	// Buying UI Stuffs
	public Button plus;
	public Button minus;
	public int interval;
	public Text quantity;
	/// <summary>
	/// Selected quantity in product units; animals count per head, other products are limited by
	/// weight.
	/// </summary>
	public int amount;

	public GameObject overlay;
	public Text overlayText;

	public GameObject upgradeOverlay;
	public Button upgradeButton;
	public Text upgradePrice;
	public Text upgradeName;

	private int dir;
	private int direction;
	private float time;
	private float speedTime;
	private int speed;
	private float buyNum;



	public float plusInterval;
	/// <summary>
	/// Markup over coinPrice, applied to every price in this row and sent along with the purchase.
	/// </summary>
	public float costMultiplayer = 1.5f;
	public float plusScrollStart = 0.3f;
	public int power = 2;

	void Awake()
	{
		plus.GetComponent<Button> ().onClick.RemoveAllListeners ();
		plus.GetComponent<Button> ().onClick.AddListener (() => Plus());
		minus.GetComponent<Button> ().onClick.RemoveAllListeners ();
		minus.GetComponent<Button> ().onClick.AddListener (() => Minus());
		// All listeners are set once in Awake, since this row's buy action never changes.
		button.GetComponent<Button> ().onClick.RemoveAllListeners ();
		button.GetComponent<Button> ().onClick.AddListener (() => BuyProduct());
		upgradeButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
		upgradeButton.GetComponent<Button> ().onClick.AddListener (() => BuyUpgrade());		
	}

	public void Init()
	{
		this.productIcon.sprite = SpritesAtlas.GetInstance().GetSprite(this.product.iconAtlasName, this.product.iconName);
		this.productName.text = this.product.productName.ToUpper();

		this.overlayText.text = "THERE IS NO MORE\nSPACE IN " + building.buildingName.ToUpper();
		this.overlay.SetActive (false);
		CheckBuildingCapacity ();

		// While the upgrade exists and is inactive, its overlay covers the row and the icon stays
		// white; otherwise the icon and name are darkened.
		if (this.upgrade != null && !upgrade.IsActive ()) {
			upgradeOverlay.SetActive (true);
			this.upgradeName.text = "to sell & buy " + this.product.productName.ToLower() + " directly from you farm";
			this.upgradePrice.text = this.upgrade.coinPrice.ToString ();
			this.productIcon.color = Color.white;
		} else {
			upgradeOverlay.SetActive (false);
			Color c = new Color (35f / 255f, 35f / 255f, 35f / 255f);
			this.productIcon.color = this.productName.color = c;
		}
	}



	void OnEnable()
	{
		EventsManager.OnBuildingCapacityChange += BuildingCapacityChange;
		MgNetworkPlayer.OnPurchaseFailed += purchaseFailed;
		MgNetworkPlayer.OnPurchaseSucces += purchaseSuccessful;
	}

	void OnDisable()
	{
		EventsManager.OnBuildingCapacityChange -= BuildingCapacityChange;
		MgNetworkPlayer.OnPurchaseFailed -= purchaseFailed;
		MgNetworkPlayer.OnPurchaseSucces -= purchaseSuccessful;
	}

	void BuildingCapacityChange(FarmBuilding building) {
		CheckBuildingCapacity ();
	}

	void CheckBuildingCapacity()
	{

		int cap = 0;
		// For the Barn, space is the matching cow shed upgrade's value minus the stock held, e.g.
		// value 20 with 12 held leaves 8.
		if (this.building.buildingName == "Barn") {
			BuildingProduct bp = this.building.GetProduct (this.product);
			foreach (FarmBuildingUpgrade fbu in this.building.upgrades) {
				if (fbu.GetType ().ToString () == "CowShedBuildingUpgrade") {
					CowShedBuildingUpgrade shed = (CowShedBuildingUpgrade)fbu;
					if (shed.animalType == this.product) {
						cap = ((int)shed.GetValue() - bp.amount);
					}
				}
			}
		} else {
			cap = this.building.GetAvaiableCapacity ();
		}

		// Zero space hides the buy button behind the full-building overlay.
		if (cap == 0)
		{
			button.gameObject.SetActive(false);
			overlay.SetActive(true);
		} else
		{
			button.gameObject.SetActive (true);
			overlay.SetActive (false);
		}
		// Minus may push amount below zero; it is pulled back here.
		if (this.amount < 0)
		{
			this.amount = 0;
		}
		// Animals are counted per head against cap; other products by weight, e.g. cap 100 and
		// weight 4 allow 25.
		if (product.GetType ().ToString ().Equals("FarmAnimal")) {
			if (this.amount > cap) {
				this.amount = cap;
			}
		} else {
			if (this.amount *  this.product.weight > cap)
			{
				this.amount = cap / this.product.weight;
			}
		}

        if ((this.amount / this.product.unit_pack) * this.product.coinPrice * costMultiplayer > MGPaymentSystem.getInstance().getCoins())
        {
            // Cap to affordable units: 300 coins, unit_pack 10, coinPrice 100 and multiplier 1.5
            // give 3000/150 = 20.
            this.amount = (int)((MGPaymentSystem.getInstance().getCoins() * this.product.unit_pack) / (this.product.coinPrice * costMultiplayer));
        }

		this.quantity.text = this.amount.ToString() + "/" + (cap / this.product.weight)+ " " + this.product.unit;
		// The shown price uses float division, so partial packs count: amount 15 gives 1.5*100*1.5
		// = 225.
		int priceOf = (int)(this.amount / (float)this.product.unit_pack * this.product.coinPrice * costMultiplayer);
		this.price.text = priceOf.ToString();
		if (product.GetType ().ToString ().Equals ("FarmAnimal")) {
			// Plus needs room plus coins for one more pack at the marked-up price.
			plus.GetComponent<Button> ().interactable = (this.amount < cap && (priceOf + this.product.coinPrice * costMultiplayer) <= MGPaymentSystem.getInstance().getCoins());
		} else {
			plus.GetComponent<Button> ().interactable = (this.amount != (cap / this.product.weight) && (priceOf + this.product.coinPrice * costMultiplayer) <= MGPaymentSystem.getInstance().getCoins());
		}
		this.minus.GetComponent<Button>().interactable = this.amount != 0;
	}

	private void Plus()
	{
		if (plus.interactable) {
			this.amount += this.product.unit_pack * speed;
			this.CheckBuildingCapacity ();
		}
	}

	private void Minus()
	{
		// There is no interactable check here; the clamp in CheckBuildingCapacity keeps amount at
		// or above 0.
		this.amount -= this.product.unit_pack * speed;
		this.CheckBuildingCapacity ();
	}

	void BuyProduct()
	{
		// Re-clamp first because coins or space may have changed since the last redraw.
		this.CheckBuildingCapacity ();
		if (this.amount > 0)
		{
			// Buys amount/unit_pack whole packs with no vehicle (-1) and the row's markup.
			MgNetworkPlayer.GetInstance().BuyItem(this.product, Mathf.CeilToInt(this.amount / this.product.unit_pack), -1, costMultiplayer);
		}
	}

	void BuyUpgrade()
	{
		MgNetworkPlayer.GetInstance().BuyItem(this.upgrade, 1, -1, 1f);
	}

	void purchaseSuccessful(Inapp inapp)
	{
		int buildingIndex = -1;
		int productIndex = -1;
		// The building and product are sent as indexes: the building's position in the network
		// manager's array and the product's position in the building's list, matched by name; if
		// either is missing nothing is added.
		if (this.product == inapp)
		{
			if (buildingIndex == -1)
			{
				MgNetworkManager mng = NetworkManager.singleton.GetComponent<MgNetworkManager>();
				FarmBuilding[] fbs = mng.buildings;
				for (int i = 0; i < fbs.Length; i++)
				{
					if (fbs[i] == this.building)
					{
						buildingIndex = i;
						break;
					}
				}
			}
			if (productIndex == -1)
			{
				for (int i = 0; i < this.building.buildingProducts.Count; i++)
				{
					if (this.building.buildingProducts[i].farmProduct.productName == this.product.productName)
					{
						productIndex = i;
						break;
					}
				}
			}
            if (buildingIndex == -1 || productIndex == -1) {
                return;
            }
            // Adds the currently selected amount, then resets it and raises the capacity event,
            // which re-runs CheckBuildingCapacity on subscribed rows.
            MgNetworkPlayer.GetInstance().CallCmdAddProductToBuilding(buildingIndex, productIndex, Mathf.CeilToInt(this.amount));
			this.amount = 0;
			EventsManager.GetInstance().BuildingCapacityChanged(this.building);
		}
		// A bought upgrade gains a level, its overlay is hidden and the row is darkened.
		if (this.upgrade == inapp) {
			this.upgrade.AddLevel ();
			this.upgradeOverlay.SetActive (false);
			this.productIcon.color = this.productName.color = new Color (35f / 255f, 35f / 255f, 35f / 255f); ;
		}
	}

	void purchaseFailed(Inapp inapp)
	{
		if (this.product == inapp) { 
		}
	}

	public void IncreaseDown()
	{
		this.direction = 1;
	}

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
		// Same hold-to-repeat ramp as ProductDealerBoxBuy: slowed on long frames at first, speed
		// growing as ceil(speedTime^power)+1.
		if (Time.deltaTime > plusScrollStart && speedTime < plusScrollStart)
		{
			dt /= 3f;
		}

		if (direction == 1)
		{
			this.speedTime += dt;
			this.speed = Mathf.CeilToInt(Mathf.Pow(speedTime, power)) + 1;
			this.time += dt;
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
