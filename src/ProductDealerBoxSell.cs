/*
 * Drives one row of a sell or unload dialog for a product carried by the player's active vehicle.
 * Init chooses whether the main button sells (price shown) or unloads into a farm building (price
 * hidden), then finds which equipment holds the product and where it sits in that cargo. Refresh
 * clamps the chosen quantity q to the cargo amount and, when unloading, to the building's free
 * room, then SetPlusMinusInterac updates the label, the button states and the price. Plus and
 * Minus change q by interval times a speed that grows while a button is held, driven from Update.
 * Capacity events re-run the clamping, and the row is passed to gSell.Dest once the product is
 * gone.
 */
using UnityEngine;
using UnityEngine.UI;
public class ProductDealerBoxSell : MonoBehaviour
{
    public UIGenericSell gSell;
    public GameObject button;
    public GameObject buttonTextSell;
    public GameObject buttonTextUnload;
    public Text productName;
    public Image productIcon;
    public Text price;
    public GameObject overlay;
    public ProductDealerBox.BoxType boxType;
    public FarmProduct product;
    public BuildingProduct buildingProduct;
    private FarmEquipment tmpProdOwner;
    /// <summary>
    /// Position of the product in tmpProdOwner.cargo; -1 until a cargo entry with the product's
    /// path is found.
    /// </summary>
    private int tmpProdIndex = -1;
    public FarmBuilding building;
    public Button plus;
    public Button minus;
    /// <summary>
    /// Step for one click, copied from product.unit_pack in Init.
    /// </summary>
    public int interval;
    public Text quantity;
    /// <summary>
    /// Quantity picked for selling or unloading; Refresh, Plus and Minus keep it inside the current
    /// limits.
    /// </summary>
    public int q;
    /// <summary>
    /// Seconds since the last auto-repeat step while a button is held.
    /// </summary>
    private float time;
    /// <summary>
    /// 1 while plus is held, -1 while minus is held, 0 otherwise.
    /// </summary>
    private int direction;
    /// <summary>
    /// Seconds a button must be held before auto-repeat starts.
    /// </summary>
    public float plusScrollStart = .3f;
    /// <summary>
    /// Total seconds of the current hold, which drives the speed curve.
    /// </summary>
    private float speedTime;
    /// <summary>
    /// Multiplier on interval for each step; reset to 1 when a button is released.
    /// </summary>
    private int speed;
    /// <summary>
    /// Exponent applied to the hold time in the speed curve.
    /// </summary>
    public int power = 2;
    /// <summary>
    /// Minimum seconds between two auto-repeat steps.
    /// </summary>
    public float plusInterval;

    private void Awake()
    {
        // Clearing the listeners first leaves exactly one click handler on each of the two
        // buttons.
        plus.GetComponent<Button>().onClick.RemoveAllListeners();
        plus.GetComponent<Button>().onClick.AddListener(() => { Plus(); });
        minus.GetComponent<Button>().onClick.RemoveAllListeners();
        minus.GetComponent<Button>().onClick.AddListener(() => { Minus(); });
    }

    public void Init()
    {
        // Clearing first stops a repeated Init from leaving both the sell handler and the unload
        // handler on the button.
        button.GetComponent<Button>().onClick.RemoveAllListeners();
        if (boxType != ProductDealerBox.BoxType.FARM)
        {
            button.GetComponent<Button>().onClick.AddListener(() => { SellProduct(); });
            buttonTextSell.SetActive(true);
            buttonTextUnload.SetActive(false);
            price.gameObject.SetActive(true);
        }
        else
        {
            button.GetComponent<Button>().onClick.AddListener(() => { UnloadProduct(); });
            buttonTextUnload.SetActive(true);
            buttonTextSell.SetActive(false);
            price.gameObject.SetActive(false);
        }
        // Must run before cargo is read below, because it sets tmpProdOwner and tmpProdIndex; it
        // can also hand the row to gSell.Dest.
        TryGetProdInd();
        productIcon.sprite = SpritesAtlas.GetInstance().GetSprite(product.iconAtlasName, product.iconName);
        productName.GetComponent<TextLocalization>().refreshString = () => Language.GetMD5(product.productName.ToUpper()); ;
        interval = product.unit_pack;
        // The row starts with the full cargo amount selected.
        if (tmpProdOwner != null)
        {
            if (tmpProdOwner.cargo.Count > tmpProdIndex && tmpProdIndex >= 0)
            {
                q = tmpProdOwner.cargo[tmpProdIndex].amount;
            }
        }
        Refresh();
    }

    private void TryGetProdInd()
    {
        // Asks the active vehicle which equipment holds product.path, then takes the first cargo
        // entry with that path; with no active vehicle the cached owner and index stay as they
        // were.
        var activeVeh = Player.GetInstance().GetActiveVehicle();
        if (activeVeh != null)
        {
            tmpProdOwner = activeVeh.GetProductOwner(product.path);
            tmpProdIndex = -1;
            if(tmpProdOwner == null)
            {
                gSell.Dest(gameObject);
                return;
            }
            for (int i = 0; i < tmpProdOwner.cargo.Count; i++)
            {
                if (tmpProdOwner.cargo[i].farmProductPath == product.path)
                {
                    tmpProdIndex = i;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// These subscriptions are paired with the removals in OnDisable; Refresh waits until a product
    /// has been assigned.
    /// </summary>
    private void OnEnable()
    {
        EventsManager.OnVehicleCapacityChange += VehCapChang;
        EventsManager.OnBuildingCapacityChange += BuildCapChang;
        if (product != null)
        {
            Refresh();
        }
    }

    private void OnDisable()
    {
        EventsManager.OnVehicleCapacityChange -= VehCapChang;
        EventsManager.OnBuildingCapacityChange -= BuildCapChang;

    }

    private void VehCapChang(FarmEquipment fq)
    {
        // Reacts only when the changed equipment is the active vehicle or is among its connected
        // children.
        if (fq == Player.GetInstance().GetActiveVehicle() || Player.GetInstance().GetActiveVehicle() != null && Player.GetInstance().GetActiveVehicle().connectedChildren.Contains(fq))
        {
            // When the whole vehicle no longer carries the product, the row is handed to
            // gSell.Dest and not refreshed.
            if (!Player.GetInstance().GetActiveVehicle().HasCargo(product.path))
            {
                gSell.Dest(gameObject);
                return;
            }
            CapChang();
        }
    }

    private void BuildCapChang(FarmBuilding fb)
    {
        if (fb == building)
        {
            CapChang();
        }
    }

    private void CapChang()
    {
        // Looks the owner up again when none is cached or the cached index is past the end of
        // cargo, for example after cargo entries were removed.
        if (tmpProdOwner == null || tmpProdIndex >= tmpProdOwner.cargo.Count)
            TryGetProdInd();

        Refresh();
    }

    private void Refresh()
    {
        // q is clamped first to the cargo amount, then, when unloading, to the building's room:
        // free capacity divided by product.weight for ordinary products (100 free at weight 3
        // gives 33), or the shed's own capacity for animals.
        int goalAmount = 0;
        if (tmpProdOwner == null)
        {
            return;
        }
        // If the index is past the end of cargo, goalAmount stays 0 and q is forced to 0.
        if (tmpProdIndex < tmpProdOwner.cargo.Count)
        {
            goalAmount = tmpProdOwner.cargo[tmpProdIndex].amount;
        }
        if (q > goalAmount)
        {
            q = goalAmount;
        }
        if (boxType == ProductDealerBox.BoxType.FARM)
        {
            // The runtime type name is compared, so only an object whose exact type is FarmAnimal
            // takes the shed branch, and building must then be a CowShedBuilding for the cast to
            // succeed.
            if (product.GetType().ToString() == "FarmAnimal")
            {

                if (q > ((CowShedBuilding)building).GetAvaiableCapacity((FarmAnimal)product))
                {
                    q = ((CowShedBuilding)building).GetAvaiableCapacity((FarmAnimal)product);
                }
            }
            else if (q > building.GetAvaiableCapacity() / product.weight)
            {
                q = building.GetAvaiableCapacity() / product.weight;
            }
        }
        SetPlusMinusInterac();
    }

    private void SetPlusMinusInterac()
    {
        // The label is written before the owner lookup, so it updates even when no owner is found.
        quantity.text = q.ToString() + product.unit;
        if (tmpProdOwner == null || tmpProdIndex >= tmpProdOwner.cargo.Count)
            TryGetProdInd();

        if (tmpProdOwner == null)
        {
            return;
        }

        if (tmpProdIndex < tmpProdOwner.cargo.Count)
        {
            if (boxType == ProductDealerBox.BoxType.FARM)
            {
                if (product.GetType().ToString() == "FarmAnimal")
                {
                    // For animals, plus is turned off as soon as one more interval would go beyond
                    // either the cargo amount or the shed's free capacity.
                    plus.GetComponent<Button>().interactable = !(q + interval > tmpProdOwner.cargo[tmpProdIndex].amount || q + interval > ((CowShedBuilding)building).GetAvaiableCapacity((FarmAnimal)product));
                }
                else
                {
                    // For other products, plus is turned off only when q equals one of the limits
                    // exactly; Refresh and Plus keep q from going past them.
                    plus.GetComponent<Button>().interactable = !(q == tmpProdOwner.cargo[tmpProdIndex].amount || q == building.GetAvaiableCapacity() / product.weight);
                }
            }
            else
            {
                // When selling, the only upper limit is the cargo amount.
                plus.GetComponent<Button>().interactable = !(q == tmpProdOwner.cargo[tmpProdIndex].amount);
            }

            minus.GetComponent<Button>().interactable = !(q == 0);

            // The price multiplies before dividing: q 20, sellCoinPrice 8 and unit_pack 10 give
            // 160 / 10 = 16.
            price.text = string.Empty + q * product.sellCoinPrice / product.unit_pack;
        }
    }

    private void Plus()
    {
        if (plus.GetComponent<Button>().interactable)
        {
            // The step is interval times speed, capped so q cannot pass the cargo amount: interval
            // 5, speed 3, q 40 of 50 gives min(15, 10) = 10.
            int step = Mathf.Min(interval * speed, tmpProdOwner.cargo[tmpProdIndex].amount - q);
            if (boxType == ProductDealerBox.BoxType.FARM)
            {
                // When unloading, the step is also capped by the room measured by weight, and this
                // holds for animals too.
                step = Mathf.Min(step, building.GetAvaiableCapacity() / product.weight - q);
            }

            q += step;
            SetPlusMinusInterac();
        }
    }

    private void Minus()
    {
        if (minus.GetComponent<Button>().interactable)
        {
            // Subtracting at most q keeps q from going below zero.
            q -= Mathf.Min(interval * speed, q);
            SetPlusMinusInterac();
        }
    }

    private void SellProduct()
    {
        // The owner is looked up again if the cached index went stale before the sale.
        if (tmpProdOwner == null || tmpProdIndex >= tmpProdOwner.cargo.Count)
            TryGetProdInd();
        if (tmpProdOwner == null)
        {
            return;
        }
        if (tmpProdIndex < tmpProdOwner.cargo.Count)
        {
            if (Player.GetInstance().GetActiveVehicle() != null)
            {
                int productQuantityToSend = q;
                // The cap at the cargo amount applies only when the cargo entry is not flagged
                // isNull; otherwise q is sent unchanged.
                if (!tmpProdOwner.cargo[tmpProdIndex].isNull)
                {
                    if (productQuantityToSend > tmpProdOwner.cargo[tmpProdIndex].amount)
                        productQuantityToSend = tmpProdOwner.cargo[tmpProdIndex].amount;
                }
                // The sale itself goes through MgNetworkPlayer with the active vehicle and the
                // capped count.
                MgNetworkPlayer.GetInstance().Sell(Player.GetInstance().GetActiveVehicle(), product, productQuantityToSend);
            }
            else
            {
                gSell.Dest(gameObject);
                
            }
        }
        // Refresh runs afterwards on every path, including after gSell.Dest.
        Refresh();
    }




    private void UnloadProduct()
    {
        // The room check matches Refresh; for animals a count of 0 also shows the no-space popup,
        // and the transfer call is still made with the final count.
        if (Player.GetInstance().GetActiveVehicle() != null)
        {
            int productQuantityToSend = q;
            if (product.GetType().ToString() == "FarmAnimal")
            {
                if (productQuantityToSend > ((CowShedBuilding)building).GetAvaiableCapacity((FarmAnimal)product))
                {
                    productQuantityToSend = ((CowShedBuilding)building).GetAvaiableCapacity((FarmAnimal)product);
                }
                if (productQuantityToSend == 0)
                {
                    BuildingPopup.GetInstance().ShowNoAnimalSpacePopup();
                }
            }
            else if(productQuantityToSend>(Mathf.FloorToInt(building.GetAvaiableCapacity()/product.weight)))
            {
                // Because both operands are integers the division already rounds down, so
                // FloorToInt leaves the value unchanged.
                productQuantityToSend = Mathf.FloorToInt(building.GetAvaiableCapacity() / product.weight);
            }
            MgNetworkPlayer.GetInstance().TransferFromVehicleToBuilding(Player.GetInstance().GetActiveVehicle(), building, product, productQuantityToSend);
        }
        else
        {
            gSell.Dest(gameObject);
        }
        Refresh();
    }

    public void IncreaseDown()
    {
        // Pointer-down on plus starts a hold; Update then accumulates the time.
        direction = 1;
    }

    public void IncreaseUp()
    {
        // Releasing resets the timers and sets speed back to 1, so the next hold starts slowly
        // again.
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
        // During the first plusScrollStart seconds of a hold, a long frame (deltaTime above
        // plusScrollStart) counts as only a third, so one stall does not trigger auto-repeat at
        // once.
        float delta = Time.deltaTime;
        if (Time.deltaTime > plusScrollStart && speedTime < plusScrollStart)
        {
            delta /= 3;
        }

        if (direction == 1)
        {
            speedTime += delta;
            // Speed grows with hold time as ceil(speedTime^power)+1: speedTime 1.5 with power 2
            // gives ceil(2.25)+1 = 4.
            speed = Mathf.CeilToInt(Mathf.Pow(speedTime, power)) + 1;
            time += delta;
            // Auto-repeat starts once the hold passes plusScrollStart and then fires at most once
            // per plusInterval.
            if (speedTime > plusScrollStart && time > plusInterval)
            {
                time = 0;
                Plus();
            }
        }

        if (direction == -1)
        {
            // Decreasing accelerates the same way as increasing.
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
