/*
 * Building definition asset holding stock, capacity settings, upgrades and available actions.
 * Stock lives in buildingProducts. Capacity checks sum weight × amount over non-animal entries and
 * compare the total with the largest purchased capacity or animal upgrade value, or with the base
 * capacity when none is active. Animal places come from cowshed upgrades matched to the animal.
 * When resources are refreshed, each stocked animal runs its own Refresh, and a single no-food
 * notice is sent if any animal needs one. The upgrade level is stored in MGPlayerPrefs by building
 * name.
 */
using UnityEngine;
using System.Collections.Generic;

public class FarmBuilding : ScriptableObject {
    public enum buildingTypes
    {
        ANIMAL_DELAER,
        BARN,
        CHICKENCOOP,
        COWSHED,
        DEALER,
        FUEL_CONTAINER,
        FUEL_DEALER,
        GARAGE,
        MILK_CONTAINER,
        SILO,
        STORE_HOUSE,
        MAIN_BUILDING,
        MANURE_CONTAINER,
        WOOL_CONTAINER,
        FOOD_CONTAINER,
        SEED_CONTAINER
    };

    public string buildingName;
    public string buildingDescription;
    public Sprite buildingIcon;
    public string iconAtlasName;
    public string iconName;
    public int capacity;
    public int animalCapacity;
    public buildingTypes buildingType;
    public FarmAnimal[] animals;
    public FarmProduct[] sellProducts;
    public FarmVehicle[] vehicles;
    public FarmBuilding.FarmBuildingActionData[] actions;
    private int _upgradeLevel;
    public FarmBuildingUpgrade[] upgrades;
    /// <summary>
    /// Set by CheckUpgrades when any unlocked capacity upgrade exists; nothing here clears it.
    /// </summary>
    private bool _hasCapacityUpgrade;
    public List<BuildingProduct> buildingProducts = new List<BuildingProduct>();

    private void Start()
    {
        CheckUpgrades();
    }

    private void CheckUpgrades()
    {
        if (upgrades != null)
        {
            foreach (FarmBuildingUpgrade upgrade in upgrades)
            {
                if (upgrade.unlocked && upgrade.upgradeType == FarmBuildingUpgrade.FarmBuildingUpgradeTypes.CAPACITY)
                {
                    _hasCapacityUpgrade = true;
                }
            }
        }
    }

    /// <summary>
    /// Finds the action by reference and returns its position, or -1 when it is absent.
    /// </summary>
    public int GetActionIndex(FarmBuildingActionData action)
    {
        for (int i = 0; i < actions.Length; i++)
        {
            if (actions[i] == action)
            {
                return i;
            }
        }

        return -1;
    }

    [System.Serializable]
    public class FarmBuildingActionData
    {
        public string actionName;
        public FarmProduct product;
        public FarmBuildingAction action;
    }

    /// <summary>
    /// Picks the capacity or animal upgrade with the highest current value; the comparison uses the
    /// truncated best value, so 120.7 then 120.2 ends with the second (120.2 &gt; 120). Upgrades at
    /// value 0, such as unbought ones, are never chosen, and null means none qualifies.
    /// </summary>
    private FarmBuildingUpgrade GetCapacityUpgrade()
    {
        FarmBuildingUpgrade maxUpgrade = null;
        int maxValue = 0;

        foreach (FarmBuildingUpgrade upgrade in upgrades)
        {
            if (upgrade.upgradeType == FarmBuildingUpgrade.FarmBuildingUpgradeTypes.CAPACITY || upgrade.upgradeType == FarmBuildingUpgrade.FarmBuildingUpgradeTypes.ANIMAL)
            {
                float value = upgrade.GetValue();

                if (value > maxValue)
                {
                    maxValue = (int)value;
                    maxUpgrade = upgrade;
                }
            }
        }

        return maxUpgrade;
    }

    private void OnEnable()
    {
        EventsManager.OnRefreshResources += RefreshResources;
        MGPaymentSystem.OnCoinChange += CheckUpgrades;
    }

    private void OnDisable()
    {
        EventsManager.OnRefreshResources -= RefreshResources;
        MGPaymentSystem.OnCoinChange -= CheckUpgrades;
    }

    /// <summary>
    /// First stock entry, or null when the building holds nothing.
    /// </summary>
    public BuildingProduct GetProduct()
    {
        if (buildingProducts.Count > 0)
        {
            return buildingProducts[0];
        }

        return null;
    }

    /// <summary>
    /// Matches by reference to the product asset; null when the building has no entry for it.
    /// </summary>
    public BuildingProduct GetProduct(FarmProduct product)
    {
        foreach (BuildingProduct pro in buildingProducts)
        {
            if (pro.farmProduct == product)
            {
                return pro;
            }
        }

        return null;
    }

    /// <summary>
    /// The base building reports no animal capacity.
    /// </summary>
    public virtual bool HasCapacity(FarmAnimal animal)
    {
        return false;
    }

    /// <summary>
    /// The best upgrade value replaces the base capacity rather than adding to it.
    /// </summary>
    public int GetMaxCapacity()
    {
        FarmBuildingUpgrade maxUpgrade = GetCapacityUpgrade();

        if (maxUpgrade == null)
        {
            return capacity;
        }

        return (int)maxUpgrade.GetValue();
    }

    /// <summary>
    /// Sums the values of upgrades whose type's full name is CowShedBuildingUpgrade (subclasses do
    /// not match) and whose animal matches, then subtracts the animals already held; with no
    /// matching upgrade the result is 0, and the animal must have a stock entry when one matches.
    /// </summary>
    public int GetAvaiableAnimalCapacity(FarmAnimal animalProduct)
    {
        int capacity = 0;
        BuildingProduct cProduct = GetProduct(animalProduct);

        foreach (FarmBuildingUpgrade upgrade in upgrades)
        {
            if (upgrade.GetType().ToString() == "CowShedBuildingUpgrade")
            {
                CowShedBuildingUpgrade cUpgrade = ((CowShedBuildingUpgrade)upgrade);

                if (cUpgrade.animalType == animalProduct)
                {
                    capacity += (int)cUpgrade.GetValue();
                }
            }
        }

        return capacity > 0 ? capacity - cProduct.amount : 0;
    }

    /// <summary>
    /// Free weight capacity: a maximum of 100 with 30 units of weight 2 leaves 40, and overfull
    /// stock gives 0; entries count as animals only when their runtime type is exactly FarmAnimal.
    /// </summary>
    public int GetAvaiableCapacity()
    {
        int capacity = 0;

        foreach (BuildingProduct product in buildingProducts)
        {
            if (product.farmProduct.GetType().Name != "FarmAnimal")
            {
                capacity += (product.farmProduct.weight * product.amount);
            }
        }

        int avCapacity = GetMaxCapacity() - capacity;

        if (avCapacity < 0)
        {
            avCapacity = 0;
        }

        return avCapacity;
    }

    /// <summary>
    /// Weighted total of animal entries only, the counterpart of GetCurrentCapacity.
    /// </summary>
    public int GetCurrentAnimalCapacity()
    {
        int capacity = 0;

        foreach (BuildingProduct product in buildingProducts)
        {
            if (product.farmProduct.GetType().Name == "FarmAnimal")
            {
                capacity += (product.farmProduct.weight * product.amount);
            }
        }

        return capacity;
    }

    public int GetCurrentCapacity()
    {
        int capacity = 0;

        foreach (BuildingProduct product in buildingProducts)
        {
            if (product.farmProduct.GetType().Name != "FarmAnimal")
            {
                capacity += (product.farmProduct.weight * product.amount);
            }
        }

        return capacity;
    }

    /// <summary>
    /// Only animals with a stock entry and a positive count are refreshed; foodNotification becomes
    /// false when any of them reports missing food, and then one NO_FOOD notice is sent.
    /// </summary>
    private void RefreshResources()
    {
        bool foodNotification = true;

        foreach (FarmAnimal animal in animals)
        {
            BuildingProduct prod = GetProduct(animal);

            if (prod != null)
            {
                if (prod.amount > 0)
                {
                    animal.Refresh();

                    if (animal.throwFoodNotification)
                    {
                        foodNotification = false;
                    }
                }
            }
        }

        if (!foodNotification)
        {
            MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.NO_FOOD, null, null);
        }
    }

    /// <summary>
    /// Read from MGPlayerPrefs on every get, under upgrade_level_ plus the building name and shared
    /// by all save slots; 0 when unset or when the name is empty.
    /// </summary>
    public int upgradeLevel
    {
        get
        {
            if (buildingName != string.Empty)
            {
                if (MGPlayerPrefs.HasKey("upgrade_level_" + buildingName))
                {
                    _upgradeLevel = MGPlayerPrefs.GetInt("upgrade_level_" + buildingName);
                }
                else
                {
                    _upgradeLevel = 0;
                }
            }
            else
            {
                _upgradeLevel = 0;
            }

            return _upgradeLevel;
        }
        // Writes and saves prefs immediately; an empty building name throws instead.
        set
        {
            if (buildingName != string.Empty)
            {
                MGPlayerPrefs.SetInt("upgrade_level_" + buildingName, value);
                MGPlayerPrefs.Save();
            }
            else
            {
                throw new System.Exception("Building name undefined");
            }
        }
    }

    /// <summary>
    /// Percentage of weight capacity used, e.g. 60 of 200 gives 30; 0 when either value is 0.
    /// </summary>
    public virtual float fill
    {
        get
        {
            if (GetMaxCapacity() > 0 && GetCurrentCapacity() > 0)
            {
                return (float)GetCurrentCapacity() / (float)GetMaxCapacity() * 100;
            }
            else
            {
                return 0;
            }
        }
    }
}
