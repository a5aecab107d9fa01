/*
 * Drives one row of a building stock panel. The player picks an amount of a product stored in a
 * farm building and submits it with MgNetworkPlayer.BuyItem, using a negative pack count at a 0.5
 * factor. Init reads the building's stock, and CheckBuildingCapacity keeps amount between 0 and
 * that stock while it updates the quantity text, a half-price total and the plus/minus states. An
 * optional upgrade shows an overlay with its price until it is active. When a purchase of this
 * product is reported as successful, the row sends a negative amount for the building's product
 * slot and signals a capacity change.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
public class ProductDealerBoxSellAdditional : MonoBehaviour
{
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
    public Button plus;
    public Button minus;
    public int interval;
    public Text quantity;
    /// <summary>
    /// Amount chosen in product units, kept between 0 and the building's current stock.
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
    public float plusScrollStart = .3f;
    private float speedTime;
    private int speed;
    public int power = 2;
    public float plusInterval;
    /// <summary>
    /// Amount rounded down to whole packs when the purchase was sent; the success callback reads it
    /// later.
    /// </summary>
    private float buyNum;

    private void Awake()
    {
        // All four button handlers are bound once here, each cleared first so it has exactly one
        // listener.
        plus.GetComponent<Button>().onClick.RemoveAllListeners();
        plus.GetComponent<Button>().onClick.AddListener(() => { Plus(); });
        minus.GetComponent<Button>().onClick.RemoveAllListeners();
        minus.GetComponent<Button>().onClick.AddListener(() => { Minus(); });
        button.GetComponent<Button>().onClick.RemoveAllListeners();
        button.GetComponent<Button>().onClick.AddListener(() => { BuyProduct(); });
        upgradeButton.GetComponent<Button>().onClick.RemoveAllListeners();
        upgradeButton.GetComponent<Button>().onClick.AddListener(() => { BuyUpgrade(); });
    }

    public void Init()
    {
        productIcon.sprite = SpritesAtlas.GetInstance().GetSprite(product.iconAtlasName, product.iconName);
        productName.text = product.productName.ToUpper();
        // buildingProduct must be set before CheckBuildingCapacity, which uses its amount as the
        // maximum.
        buildingProduct = building.GetProduct(product);
        // The row starts with the whole stock selected.
        amount = buildingProduct.amount;
        CheckBuildingCapacity();
        if (upgrade != null)
        {
            if (!upgrade.IsActive())
            {
                upgradeOverlay.SetActive(true);
                upgradeName.text = "to sell & buy " + product.productName.ToLower() + " directly from you farm";
                upgradePrice.text = upgrade.coinPrice.ToString();
                productIcon.color = Color.white;
            }
            else
            {
                upgradeOverlay.SetActive(false);
                // An active upgrade tints the icon dark grey, with 35/255 on each channel.
                productIcon.color = productIcon.color = new Color(35.0f / 255.0f, 35.0f / 255.0f, 35.0f / 255.0f);
            }
        }
    }

    private void OnEnable()
    {
        EventsManager.OnBuildingCapacityChange += BuildingCapacityChange;
        // Purchase results come back through these events, so a row that is disabled misses them.
        MgNetworkPlayer.OnPurchaseFailed += purchaseFailed;
        MgNetworkPlayer.OnPurchaseSucces += purchaseSuccessful;
    }

    private void OnDisable()
    {
        EventsManager.OnBuildingCapacityChange -= BuildingCapacityChange;
        MgNetworkPlayer.OnPurchaseFailed -= purchaseFailed;
        MgNetworkPlayer.OnPurchaseSucces -= purchaseSuccessful;
    }
    /// <summary>
    /// Any building's change re-clamps this row, because the parameter is not compared with its own
    /// building.
    /// </summary>
    private void BuildingCapacityChange(FarmBuilding building)
    {
        CheckBuildingCapacity();
    }

    private void CheckBuildingCapacity()
    {
        int maxAmount = 0;
        maxAmount = buildingProduct.amount;

        // Clamping happens after Plus and Minus, so a step past either end lands exactly on 0 or
        // on the stock.
        if (amount < 0)
        {
            amount = 0;
        }

        if (amount > maxAmount)
        {
            amount = maxAmount;
        }
        quantity.text = amount.ToString() + "/" + maxAmount + " " + product.unit;
        // Only whole packs count, at half of coinPrice: amount 25, unit_pack 10 and coinPrice 8
        // give 2 * 8 * 0.5 = 8.
        price.text = ((int)((amount / product.unit_pack) * product.coinPrice * 0.5f)).ToString();

        plus.GetComponent<Button>().interactable = !(amount == maxAmount);
        minus.GetComponent<Button>().interactable = !(amount == 0);
    }

    private void Plus()
    {
        // Steps by unit_pack times the hold speed and leaves the clipping to
        // CheckBuildingCapacity.
        amount += product.unit_pack * speed;
        CheckBuildingCapacity();
    }

    private void Minus()
    {
        amount -= product.unit_pack * speed;
        CheckBuildingCapacity();
    }

    private void BuyProduct()
    {
        // Re-clamps before sending, so a stock that shrank since the last refresh is respected.
        CheckBuildingCapacity();
        if (amount > 0)
        {
            // Rounds down to whole packs: 25 with pack 10 gives 20.
            buyNum = amount / product.unit_pack * product.unit_pack;
            // amount / unit_pack is already an integer, so CeilToInt does not change it; 25 with
            // pack 10 sends -2.
            MgNetworkPlayer.GetInstance().BuyItem(product, Mathf.CeilToInt((float)(amount / product.unit_pack)) * -1, -1, 0.5f);
        }
    }

    private void BuyUpgrade()
    {
        MgNetworkPlayer.GetInstance().BuyItem(upgrade, 1, -1);
    }

    private void purchaseSuccessful(Inapp inapp)
    {
        if (product == inapp)
        {
            // Both indices start at -1, so both searches always run: the building is matched by
            // reference in the network manager's list, and the product by name in the building's
            // list.
            int buildingIndex = -1;

            int productIndex = -1;

            if (buildingIndex == -1)
            {
                FarmBuilding[] buildings = (NetworkManager.singleton as MgNetworkManager).buildings;
                for (int i = 0; i < buildings.Length; i++)
                {
                    if (buildings[i] == building)
                    {
                        buildingIndex = i;
                        break;
                    }
                }
            }

            if (productIndex == -1)
            {
                for (int i = 0; i < building.buildingProducts.Count; i++)
                {
                    if (building.buildingProducts[i].farmProduct.productName == product.productName)
                    {
                        productIndex = i;
                        break;
                    }
                }
            }
            // If either index is missing, nothing is sent and amount stays as it is.
            if (buildingIndex == -1 || productIndex == -1)
            {
                return;
            }
            // Sends the negated buyNum saved at purchase time, clears the selection and raises
            // BuildingCapacityChanged so the rows re-clamp.
            MgNetworkPlayer.GetInstance().CallCmdAddProductToBuilding(buildingIndex, productIndex, Mathf.CeilToInt(buyNum) * -1);
            amount = 0;
            EventsManager.GetInstance().BuildingCapacityChanged(building);
        }

        if (upgrade == inapp)
        {
            // A bought upgrade gains a level and the row switches to its unlocked look.
            upgrade.AddLevel();
            upgradeOverlay.SetActive(false);
            productIcon.color = productIcon.color = new Color(35.0f / 255.0f, 35.0f / 255.0f, 35.0f / 255.0f);
        }
    }

    private void purchaseFailed(Inapp inapp)
    {
        if (product == inapp)
        {
        }
    }

    public void IncreaseDown()
    {
        direction = 1;
    }

    public void IncreaseUp()
    {
        direction = 0;
        time = 0;
        speedTime = 0;
        speed = 1;
    }

    public void DecreaseDown()
    {
        direction = -1;
    }

    public void DecreaseUp()
    {
        direction = 0;
        time = 0;
        speedTime = 0;
        speed = 1;
    }

    void Update()
    {
        // Uses the same hold-to-repeat timing as ProductDealerBoxSell: early long frames count a
        // third, and speed grows as ceil(speedTime^power)+1.
        float delta = Time.deltaTime;
        if (Time.deltaTime > plusScrollStart && speedTime < plusScrollStart)
        {
            delta /= 3;
        }
        if (direction == 1)
        {
            speedTime += delta;
            speed = Mathf.CeilToInt(Mathf.Pow(speedTime, power)) + 1;
            time += delta;
            if (speedTime > plusScrollStart && time > plusInterval)
            {
                time = 0;
                Plus();
            }
        }

        if (direction == -1)
        {
            speedTime += delta;
            speed = Mathf.CeilToInt(Mathf.Pow(speedTime, power)) + 1;
            time += delta;

            if (speedTime > plusScrollStart && time > plusInterval)
            {
                time = 0;
                Minus();
            }
        }

    }
}
