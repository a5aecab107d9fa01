/*
 * Lets the player choose how much of one product to take from a building and load it onto their
 * active vehicle through network commands. OnEnable seeds the quantity q from the building's
 * stock, capped at the vehicle's free capacity. SetPlusMinusInterac and Refresh then update the
 * quantity text, enable or show the controls and bind the button listeners. Plus and Minus step q;
 * holding a button makes Update repeat those steps at a growing speed. LoadItem first moves
 * matching vehicle cargo into the building, then asks for a building-to-vehicle transfer sized by
 * q. Both transfers address the building and product by index.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoadSeedItem : MonoBehaviour
{
    /// <summary>
    /// The product/building pair identifies this row; building.GetProduct(product) is read
    /// repeatedly and is null when the building holds none of the product.
    /// </summary>
    public FarmProduct product;
    public FarmBuilding building;
    public Text label;
    public Image icon;
    public Text amount;
    public GameObject loadButton;
    public Button plus;
    public Button minus;
    public int interval = 0;
    public Text quantity;
    /// <summary>
    /// Selected quantity. Plus, Minus and OnEnable keep it between zero and the lower of the
    /// vehicle's free capacity and the building's stock, while LoadItem adds to it the amounts it
    /// sends into the building.
    /// </summary>
    public int q = 0;
    private bool hasStarted = false;
    /// <summary>
    /// Seconds since the last repeated step while a button is held; reset after each step and on
    /// release.
    /// </summary>
    private float time = 0;

    private int direction = 0;
    /// <summary>
    /// speedTime is the total time held; speed multiplies unit_pack per step and is set back to 1
    /// on release.
    /// </summary>
    private float speedTime = 0;
    private int speed = 0;

    /// <summary>
    /// buildingInd caches the building's position in the network manager's buildings array and
    /// stays -1 until found; prodInd is overwritten by each search of building.buildingProducts.
    /// </summary>
    private int buildingInd = -1;
    private int prodInd = -1;

    private void Awake()
    {

    }

    private void OnEnable()
    {
        // When the building has no entry for the product, q is not reset and keeps whatever value
        // it had when the row was last shown.
        BuildingProduct bp = building.GetProduct(product);
        if (bp != null)
        {
            q = bp.amount;
            // Example: stock 150 and free capacity 100 give q = 100.
            int max = Player.GetInstance().currentVehicle.GetCurrentCapacity();
            if (q > max)
            {
                q = max;
            }
        }
        SetPlusMinusInterac();
        Refresh();
    }

    private void Refresh()
    {
        label.text = product.productName.ToUpper();
        icon.sprite = SpritesAtlas.GetInstance().GetSprite(product.iconAtlasName, product.iconName);
        // The stock text shows "0" when the building has no entry for the product.
        this.amount.text = building.GetProduct(product) != null ? building.GetProduct(product).amount.ToString() : "0";

        // The load, plus, minus and quantity controls are shown only if there is an active vehicle
        // that can pick up this product; otherwise all four are hidden.
        if (Player.GetInstance().GetActiveVehicle() != null)
        {
            if (Player.GetInstance().GetActiveVehicle().CanPickup(product))
            {
                Interactable(true);
            }
            else
            {
                Interactable(false);
            }
        }
        else
        {
            Interactable(false);
        }
    }

    private void Interactable(bool b)
    {
        loadButton.SetActive(b);
        plus.gameObject.SetActive(b);
        minus.gameObject.SetActive(b);
        quantity.gameObject.SetActive(b);
        if (b)
        {
            // Removing listeners before adding them keeps each click from firing duplicate
            // handlers when Refresh runs again.
            loadButton.GetComponent<Button>().onClick.RemoveAllListeners();
            loadButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                LoadItem();
            });

            plus.GetComponent<Button>().onClick.RemoveAllListeners();
            plus.GetComponent<Button>().onClick.AddListener(() =>
            {
                Plus();
            });

            minus.GetComponent<Button>().onClick.RemoveAllListeners();
            minus.GetComponent<Button>().onClick.AddListener(() =>
            {
                Minus();
            });
        }
    }

    void SetPlusMinusInterac()
    {
        quantity.text = q.ToString() + "KG";

        // These are equality tests; Plus clamps q exactly onto the capacity or stock limit, so
        // reaching either limit makes the test match and disables plus.
        if (q == Player.GetInstance().currentVehicle.GetCurrentCapacity() || building.GetProduct(product) == null || q == building.GetProduct(product).amount)
        {
            plus.GetComponent<Button>().interactable = false;
        }
        else
        {
            plus.GetComponent<Button>().interactable = true;
        }

        if (q == 0)
        {
            minus.GetComponent<Button>().interactable = false;
        }
        else
        {
            minus.GetComponent<Button>().interactable = true;
        }
    }

    private void Plus()
    {
        // Example: q 90, unit_pack 10, speed 2 gives 110. A free capacity of 100 clamps it to 100,
        // and a stock of 95 then clamps it to 95.
        q += product.unit_pack * speed;
        int max = Player.GetInstance().currentVehicle.GetCurrentCapacity();
        int buildingMax = building.GetProduct(product) != null ? building.GetProduct(product).amount : 0;
        if (q > max)
        {
            q = max;
        }
        if (q > buildingMax)
        {
            q = buildingMax;
        }
        SetPlusMinusInterac();
    }

    private void Minus()
    {
        // Minus has no upper concern, only a floor at zero.
        q -= product.unit_pack * speed;
        if (q < 0)
        {
            q = 0;
        }
        SetPlusMinusInterac();
    }

    void LoadItem()
    {
        //Try transfer from vehicle to building of same products
        foreach (var item in Player.GetInstance().currentVehicle.GetCargoAll())
        {
            // First pass: for each cargo entry whose product this building also stores, send as
            // much as the building has room for, found through the equipment that owns that
            // product path.
            BuildingProduct bp = building.GetProduct(item.farmProduct);
            if (bp != null)
            {
                TeakeNetworkIndexes();
                for (int i = 0; i < building.buildingProducts.Count; i++)
                {
                    if (building.buildingProducts[i] == bp)
                    {
                        prodInd = i;
                        break;
                    }
                }

                // This return ends LoadItem entirely, so neither the building-to-vehicle transfer
                // nor the popup close happens.
                if (buildingInd == -1 || prodInd == -1)
                {
                    return;
                }

                FarmEquipment owner = Player.GetInstance().GetActiveVehicle().GetProductOwner(item.farmProductPath);
                for (int i = 0; i < owner.cargo.Count; i++)
                {
                    if (owner.cargo[i].farmProductPath == item.farmProductPath)
                    {
                        // Example: 80 in cargo with 50 free in the building sends 50 and raises q
                        // by 50; nothing is sent when the building is full.
                        int amount = owner.cargo[i].amount;
                        int capacity = building.GetAvaiableCapacity();
                        if (amount > capacity)
                        {
                            amount = capacity;
                        }
                        if (amount > 0)
                        {
                            MgNetworkPlayer.GetInstance().CallCmdTransferFromVehicleToBuilding(Player.GetInstance().GetActiveVehicle().GetComponent<NetworkIdentity>().netId.Value, buildingInd, prodInd, amount, false);
                            q += amount;
                        }
                    }
                }

            }
        }

        BuildingProduct bproduct = building.GetProduct(product);
        if (bproduct != null)
        {
            // Units are the free capacity divided by the product weight and floored, then capped
            // at q. Example: capacity 100 and weight 2 give 50; with q 30 the request is for 30.
            int numOfUnits = Mathf.FloorToInt(Player.GetInstance().currentVehicle.GetCurrentCapacity() / product.weight);
            if (numOfUnits > q)
            {
                numOfUnits = q;
            }

            // buildingInd is usually cached by now; prodInd is searched again because the first
            // pass may have left it pointing at another product.
            TeakeNetworkIndexes();
            for (int i = 0; i < building.buildingProducts.Count; i++)
            {
                if (building.buildingProducts[i] == bproduct)
                {
                    prodInd = i;
                    break;
                }
            }

            if (buildingInd == -1 || prodInd == -1)
            {
                return;
            }


            MgNetworkPlayer.GetInstance().CallCmdTransferFromBuildingToVehicle(Player.GetInstance().GetActiveVehicle().GetComponent<NetworkIdentity>().netId.Value, buildingInd, prodInd, numOfUnits, false);
        }
        // The popup closes right after the commands are issued, without waiting for the transfers.
        BuildingPopup.GetInstance().ClosePopup();
    }

    void TeakeNetworkIndexes()
    {
        // Network commands identify a building by its position in MgNetworkManager.buildings. The
        // search runs only while the index is -1, and it stays -1 if the building is not in the
        // array, which makes callers stop.
        FarmBuilding[] buildings = NetworkManager.singleton.GetComponent<MgNetworkManager>().buildings;


        if (buildingInd == -1)
        {
            for (int i = 0; i < buildings.Length; i++)
            {
                if (buildings[i] == building)
                {
                    buildingInd = i;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that transfers one unit per end of frame while q and vehicle capacity remain. When
    /// either runs out, it saves vehicles and stops.
    /// </summary>
    System.Collections.IEnumerator Load()
    {
        TeakeNetworkIndexes();
        BuildingProduct bproduct = building.GetProduct(product);
        for (int i = 0; i < building.buildingProducts.Count; i++)
        {
            if (building.buildingProducts[i] == bproduct)
            {
                prodInd = i;
                break;
            }
        }

        if (buildingInd == -1 || prodInd == -1)
        {
            yield break;
        }

        while (true)
        {
            yield return new WaitForEndOfFrame();
            if (q > 0 && Player.GetInstance().currentVehicle.GetCurrentCapacity() > 0)
            {
                q--;
                MgNetworkPlayer.GetInstance().CallCmdTransferFromBuildingToVehicle(Player.GetInstance().GetActiveVehicle().GetComponent<NetworkIdentity>().netId.Value, buildingInd, prodInd, 1, false);
                hasStarted = true;
            }
            else
            {
                MgNetworkPlayer.GetInstance().SaveVehicles();
                StopCoroutine("Load");
                break;
            }
        }
    }

    /// <summary>
    /// Pointer-down on plus; Update then steps repeatedly until IncreaseUp resets the hold state.
    /// </summary>
    public void IncreaseDown()
    {
        direction = 1;
    }

    /// <summary>
    /// Release resets the hold timers and returns speed to 1 so the next hold starts slow.
    /// </summary>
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

    /// <summary>
    /// While held, speed = ceil(seconds held) + 1, so it is 2 in the first second and 3 up to two
    /// seconds, and a step fires each time more than 0.2 s accumulate. With unit_pack 10 the steps
    /// add 20, then 30.
    /// </summary>
    void Update()
    {
        if (direction == 1)
        {
            speedTime += Time.deltaTime;
            speed = Mathf.CeilToInt(speedTime) + 1;

            time += Time.deltaTime;
            if (time > 0.2)
            {
                time = 0;
                Plus();
            }
        }

        if (direction == -1)
        {
            speedTime += Time.deltaTime;
            speed = Mathf.CeilToInt(speedTime) + 1;

            time += Time.deltaTime;
            if (time > 0.2)
            {
                time = 0;
                Minus();
            }
        }
    }
}
