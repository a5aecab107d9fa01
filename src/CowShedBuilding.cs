/*
 * Animal-housing building whose capacity comes from its upgrade list and whose occupancy is the
 * sum of buildingProducts amounts. Capacity for an animal type sums GetValue of the upgrades for
 * that type. fill reports total occupancy as a percentage of total capacity. Each foreach casts
 * its element to CowShedBuildingUpgrade, so any other upgrade type in the list throws.
 */
using UnityEngine;

public class CowShedBuilding : FarmBuilding {
    
    public CowShedBuildingUpgrade defaultUpgrade;
    
    /// <summary>
    /// Picks the ANIMAL upgrade with the highest rank above 0, and the first one wins a tie. For
    /// example, ranks 1 and 3 give the rank-3 upgrade. If none qualifies, defaultUpgrade is
    /// returned.
    /// </summary>
    public CowShedBuildingUpgrade GetAnimalUpgrade() {
        int topRank = 0;
        CowShedBuildingUpgrade topUpgrade = null;
        foreach (CowShedBuildingUpgrade upgrade in upgrades) {
            if (upgrade.upgradeType == FarmBuildingUpgrade.FarmBuildingUpgradeTypes.ANIMAL &&
                upgrade.rank > topRank) {
                topUpgrade = upgrade;
                topRank = upgrade.rank;
            }
        }
        if (topUpgrade == null) {
            return defaultUpgrade;
        }

        return topUpgrade;
    }

    public override bool HasCapacity(FarmAnimal animal) {
        // Used only as a gate: with no ANIMAL upgrade and a null defaultUpgrade, every animal
        // reports no capacity.
        var animalUpgrade = GetAnimalUpgrade();
        if (animalUpgrade != null) {
          foreach (CowShedBuildingUpgrade upgrade in upgrades) {
                if (upgrade.animalType == animal && upgrade.GetValue() > 0) {
                    return true;
                }
            }
        }
        return false;
    }

    public int GetMaxCapacity(FarmAnimal animal) {
        int capacity = 0;
        foreach (CowShedBuildingUpgrade upgrade in upgrades) {
            if (upgrade.animalType == animal) {
                // The cast truncates, so a value of 2.9 counts as 2.
                capacity += (int) upgrade.GetValue();
            }
        }
        return capacity;
    }

    public int GetMaxCapacity() {
        int capacity = 0;
        foreach (CowShedBuildingUpgrade upgrade in upgrades) {
            capacity += (int) upgrade.GetValue();
        }
        return capacity;
    }

    public int GetCurrentCapacity() {
        int capacity = 0;
        foreach (BuildingProduct buildingProduct in buildingProducts) {
            capacity += buildingProduct.amount;
        }
        return capacity;
    }
    
    /// <summary>
    /// Example: upgrades for this animal worth 10 and 5, with 12 of that animal stored, gives 15 -
    /// 12 = 3. The result goes negative when the building is over capacity.
    /// </summary>
    public int GetAvaiableCapacity (FarmAnimal animal) {
        CowShedBuildingUpgrade animalUpgrade = GetAnimalUpgrade();
        int capacity = 0;
        if (animalUpgrade != null) {
          foreach (CowShedBuildingUpgrade upgrade in upgrades) {
                if (upgrade.animalType == animal && upgrade.GetValue() > 0) {
                    capacity += (int) upgrade.GetValue();
                }
            }
        }

        int currentCapacity = 0;
        foreach (BuildingProduct buildingProduct in buildingProducts) {
            if (buildingProduct.farmProduct == animal) {
                currentCapacity += buildingProduct.amount;
            }
        }
        return capacity - currentCapacity;
    }
    
    public override float fill {
        get {
            // Example: 30 stored of 40 gives 75. A zero maximum returns 0 instead of dividing by
            // zero.
            if (GetMaxCapacity() > 0 && GetCurrentCapacity() > 0) {
                return (GetCurrentCapacity() / (float) GetMaxCapacity()) * 100;
            } 
            return 0;
        }
    }
}
