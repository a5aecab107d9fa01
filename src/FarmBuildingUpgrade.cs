/*
 * Purchasable building upgrade, either single-step or with numbered levels. Ownership is stored on
 * the server player as pref keys built from inappKey, the literal text _currentSlot_ and a level
 * number; a level counts as bought when its key exists. Current level, next level, price and value
 * are worked out from those keys on each call. A successful purchase writes the next key through
 * AddLevel, which also reports capacity changes for every building that uses this upgrade.
 */
using UnityEngine;
using UnityEngine.Networking;

public class FarmBuildingUpgrade : Inapp
{
    public enum FarmBuildingUpgradeTypes
    {
        PRODUCTION,
        CAPACITY,
        ANIMAL,
        AI
    }

    [System.Serializable]
    public class FarmBuildingUpgradeLevel
    {
        public float value;
        public int price;
        public int level = 1;
        public bool tooltip;
    }

    public FarmBuildingUpgradeTypes upgradeType;
    public string upgradeName;
    public string upgradeDescrpition;
    public float value;
    public int currentLevel;
    public FarmBuildingUpgradeLevel[] upgradeLevels;
    public string icon;
    public bool hasLevels = true;


    /// <summary>
    /// Loads the asset named upgradeName from the BuildingUpgrades folder under Resources; null
    /// when it is missing or of another type.
    /// </summary>
    public static FarmBuildingUpgrade GetUpgrade(string upgradeName)
    {
        FarmBuildingUpgrade loadedUpgrade = Resources.Load("BuildingUpgrades/" + upgradeName, typeof(FarmBuildingUpgrade)) as FarmBuildingUpgrade;

        if (loadedUpgrade != null)
        {
            return loadedUpgrade;
        }

        return null;
    }

    /// <summary>
    /// Assumes upgradeLevels[i] holds level i + 1: with levels 1 and 2 bought, current level 2
    /// returns upgradeLevels[1]; null before any purchase or when the level exceeds the array.
    /// </summary>
    public FarmBuildingUpgradeLevel GetCurrentUpgrade()
    {
        currentLevel = GetCurrentLevel();

        if (currentLevel == 0)
        {
            return null;
        }

        if (upgradeLevels.Length >= currentLevel)
        {
            return upgradeLevels[currentLevel - 1];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Entry after the current one: current level 2 of 3 returns upgradeLevels[2], and at the last
    /// level the result is null.
    /// </summary>
    public FarmBuildingUpgradeLevel GetNextUpgrade()
    {
        currentLevel = GetCurrentLevel();

        if (upgradeLevels.Length >= currentLevel + 1)
        {
            return upgradeLevels[currentLevel];
        }
        else
        {
            return null;
        }
    }

    public bool HasNextUpgrade()
    {
        if (hasLevels)
        {
            currentLevel = GetCurrentLevel();

            if (upgradeLevels.Length >= currentLevel + 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            // A single-step upgrade has a next step only until its level-1 key exists.
            bool prefKey=false;
            MgNetworkPlayer.GetServerPlayerInstance().PrefHasKey(this.inappKey + "_currentSlot_1", out prefKey);

            if (prefKey)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public bool IsActive(FarmBuildingUpgradeLevel level = null)
    {
        if (hasLevels)
        {
            // With no server player instance the level reads as not bought; otherwise level must
            // not be null here.
            bool prefKey=false;

            if (MgNetworkPlayer.GetServerPlayerInstance() != null) {
            MgNetworkPlayer.GetServerPlayerInstance().PrefHasKey(this.inappKey + "_currentSlot_" + level.level.ToString(), out prefKey);
            }
            
            if (prefKey)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            bool prefKey;
            MgNetworkPlayer.GetServerPlayerInstance().PrefHasKey(this.inappKey+"_currentSlot_" + 1, out prefKey);

            if (prefKey)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Highest level number among bought entries, taken from each entry's level field rather than
    /// its index; 0 for single-step upgrades.
    /// </summary>
    public int GetCurrentLevel()
    {
        if (hasLevels)
        {
            int level = 0;

            foreach (FarmBuildingUpgradeLevel upgrade in upgradeLevels)
            {
                if (IsActive(upgrade) && upgrade.level > level)
                {
                    level = upgrade.level;
                }
            }

            return level;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Price of the next level, falling back to coinPrice when no level is left or the upgrade is
    /// single-step.
    /// </summary>
    public int GetPrice()
    {        
        if (!hasLevels)
        {
            return coinPrice;
        }

        FarmBuildingUpgradeLevel upgradeLevel = GetNextUpgrade();

        if (upgradeLevel != null)
        {
            return upgradeLevel.price;
        }
        else
        {
            return coinPrice;
        }
    }

    /// <summary>
    /// Current level's value, 0 before the first purchase; FarmBuilding relies on that 0 to ignore
    /// unbought capacity upgrades.
    /// </summary>
    public float GetValue()
    {
        if (!hasLevels)
        {
            return value;
        }

        FarmBuildingUpgradeLevel upgradeLevel = GetCurrentUpgrade();

        if (upgradeLevel != null)
        {
            return upgradeLevel.value;
        }
        else
        {
            return 0;
        }
    }

    public void AddLevel()
    {
        if (!hasLevels)
        {
            MgNetworkPlayer.GetServerPlayerInstance().PrefSetInt(this.inappKey + "_currentSlot_1", 1);
        }
        else
        {
            currentLevel = GetCurrentLevel();
            int addLevel = currentLevel + 1;

            // At the last level nothing is written, but capacity changes are still reported below.
            if (upgradeLevels.Length >= addLevel)
            {
                FarmBuildingUpgradeLevel upgradeLevel = upgradeLevels[addLevel - 1];

                MgNetworkPlayer.GetServerPlayerInstance().PrefSetInt(this.inappKey + "_currentSlot_" + upgradeLevel.level.ToString(), 1);

                currentLevel = addLevel;
            }
        }

        // Notifies by index in the network manager's building array, once for each upgrade slot of
        // each building that references this asset.
        if (upgradeType == FarmBuildingUpgradeTypes.CAPACITY)
        {
            FarmBuilding[] buildings = NetworkManager.singleton.GetComponent<MgNetworkManager>().buildings;

            for (int i = 0; i < buildings.Length; i++)
            {
                for (int j = 0; j < buildings[i].upgrades.Length; j++)
                {
                    if (buildings[i].upgrades[j] == this)
                    {
                        MgNetworkPlayer.GetInstance().BuildingCapacityChanged(i);
                    }
                }
            }
        }
    }

    public override void Buy()
    {
        if (!hasLevels)
        {
            base.Buy();
        }
        else
        {
            FarmBuildingUpgradeLevel upgradeLevel = GetNextUpgrade();

            if (upgradeLevel != null)
            {
                // Buys one unit of the next level at that level's price; at the last level nothing
                // happens.
                base.Buy(1, -1, upgradeLevel.price, 1f);
            }
        }
    }

    /// <summary>
    /// Quantity and the other arguments are ignored; every call buys one step.
    /// </summary>
    public override void Buy(int quantity, int vehId = -1, float multiplier = 1)
    {
        Buy();
    }

    public override void PurchaseSuccessful(int i, int j)
    {
        AddLevel();
    }

    public override void PurchaseFailed(int i, int j)
    {

    }
}
