/*
 * A purchasable vehicle asset describing type, capacity, fuel, allowed cargo, actions, camera
 * settings and network asset id. The owned quantity is stored in MGPlayerPrefs per save slot,
 * under a key made from vehicleName with spaces removed. The outside flag is stored under a key
 * with no slot. A purchase raises the quantity, unlocks the vehicle, registers it with
 * VehiclesManager and saves the current slot.
 */
using UnityEngine;
using UnityEngine.Networking;

public class FarmVehicle : Inapp
{
    public string vehicleName;
    public string vehicleDescription;

    public int capacity;

    public int productAmount;

    public int fuel;

    public int aiSize = 1;

    public bool isAIEnabled = true;

    /// <summary>
    /// Holds the last quantity read; returned as is when no stored key exists.
    /// </summary>
    public int _quantity;

    public FarmVehicleTypes vehicleType;
    public FarmVehicleSubtypes vehicleSubtype;
    public FarmVehicleConnectionType[] connectionTypes;

    public string resourcesPath;
    public string resourcesViewPath;

    bool _isOutside;

    public FarmProduct[] canPickUp;

    public FarmVehicleAction[] actions;
    public FarmVehicleAction[] uiActions;

    public string photoFileName;

    public FarmProduct[] storeProducts;

    public CameraOrbitSettings orbitSettings;


    /// <summary>
    /// Serialized network asset id, exposed read-only through assetId.
    /// </summary>
    [SerializeField]
    NetworkHash128 m_AssetId;

    public NetworkHash128 assetId
    {
        get
        {
            return m_AssetId;
        }
    }



    public int sellPrice
    {
        get
        {
            // 85% of coinPrice, rounded to nearest with halves to even: 1000 gives 850, 30 gives
            // 25.5, which becomes 26.
            return System.Convert.ToInt32(coinPrice * 0.85f);
        }
    }

    public enum FarmVehicleTypes
    {
        Tractor,
        TractorAdOn,
        Harvester,
        HarvesterAdOn,
        Other
    }

    public enum FarmVehicleSubtypes
    {
        NONE,
        Grass,
        Harvesting,
        Seeding,
        Plowing,
        Transport,
        Transport_Crops,
        Transport_Cargo,
        Transport_Animals,
        Transport_Milk,
        Transport_Fuel,
        Transport_Other,
        Tedder,
        Windrower,
        Mower,
        Baler,
        Loder
    }

    public Vehicle GetVehicle()
    {
        if (isOutside)
        {
  
        }

        return null;
    }

    public int quantity
    {
        get
        {
            // Example key: vehicleName "Big Tractor" in slot 2 gives
            // "vehicle_quantityBigTractor_2".
            if (MGPlayerPrefs.HasKey("vehicle_quantity" + vehicleName.Replace(" ", string.Empty) + "_" + GameController.getInstance().currentSlot))
            {
                _quantity = MGPlayerPrefs.GetInt("vehicle_quantity" + vehicleName.Replace(" ", string.Empty) + "_" + GameController.getInstance().currentSlot);
            }

            return _quantity;
        }
        set
        {
            if (vehicleName != string.Empty)
            {
                MGPlayerPrefs.SetInt("vehicle_quantity" + vehicleName.Replace(" ", string.Empty) + "_" + GameController.getInstance().currentSlot, value);
                MGPlayerPrefs.Save();
            }
            else
            {
                throw new System.Exception("Vehicle name undefined");
            }
        }
    }

    public override void PurchaseSuccessful(int i, int j)
    {
        // The increment goes through the property setter, so the new count is saved.
        quantity++;

        if (!this.unlocked)
        {
            this.unlocked = true;
        }

        VehiclesManager.GetInstance().Add(this);

        // Save failures are reported, not rethrown, so the purchase still counts.
        try
        {
            VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
        }
        catch (System.IO.IOException e)
        {

            ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error", e.Message + " in FarmVehicle.PurchaseSuccessful", e.StackTrace);

        }
        catch (System.Exception e)
        {
            ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error", e.Message + " in FarmVehicle.PurchaseSuccessful", e.StackTrace);

        }
    }

    public override void PurchaseFailed(int i, int j)
    {

    }

    public bool isOutside
    {
        get
        {
            // Returns the in-memory flag only; the stored value is not read here.
            return _isOutside;
        }
        set
        {
            // The field is set before the name check, so even a throwing call leaves the flag
            // changed.
            _isOutside = value;
            if (vehicleName != string.Empty)
            {

                if (value)
                {
                    MGPlayerPrefs.SetInt("vehicle_outside" + vehicleName.Replace(" ", string.Empty), 1);
                }
                else
                {
                    MGPlayerPrefs.SetInt("vehicle_outside" + vehicleName.Replace(" ", string.Empty), 0);
                }
            }
            else
            {
                throw new System.Exception("Vehicle name undefined");
            }
        }
    }


}
