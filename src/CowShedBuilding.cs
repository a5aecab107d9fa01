using UnityEngine;

public class CowShedBuilding : FarmBuilding {
    
    public CowShedBuildingUpgrade defaultUpgrade;
    
    public CowShedBuildingUpgrade GetAnimalUpgrade() {
        int topRank = 0;
        CowShedBuildingUpgrade topUpgrade = null;
        foreach (CowShedBuildingUpgrade irBuildingUpgrade in upgrades) {
            if (irBuildingUpgrade.upgradeType == FarmBuildingUpgrade.FarmBuildingUpgradeTypes.ANIMAL &&
                irBuildingUpgrade.rank > topRank) {
                topUpgrade = irBuildingUpgrade;
                topRank = irBuildingUpgrade.rank;
            }
        }
        if (topUpgrade == null) {
            return defaultUpgrade;
        }

        return topUpgrade;
    }

    public override bool HasCapacity(FarmAnimal animal) {
        var animalUpgrade = GetAnimalUpgrade();
        if (animalUpgrade != null) {
          foreach (CowShedBuildingUpgrade irBuildingUpgrade in upgrades) {
                if (irBuildingUpgrade.animalType == animal && irBuildingUpgrade.GetValue() > 0) {
                    return true;
                }
            }
        }
        return false;
    }

    public int GetMaxCapacity(FarmAnimal animal) {
        int capacity = 0;
        foreach (CowShedBuildingUpgrade irBuildingUpgrade in upgrades) {
            if (irBuildingUpgrade.animalType == animal) {
                capacity += (int) irBuildingUpgrade.GetValue();
            }
        }
        return capacity;
    }

    public int GetMaxCapacity() {
        int capacity = 0;
        foreach (CowShedBuildingUpgrade irBuildingUpgrade in upgrades) {
            capacity += (int) irBuildingUpgrade.GetValue();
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
    
    public int GetAvaiableCapacity (FarmAnimal animal) {
        CowShedBuildingUpgrade animalUpgrade = GetAnimalUpgrade();
        int capacity = 0;
        if (animalUpgrade != null) {
          foreach (CowShedBuildingUpgrade irBuildingUpgrade in upgrades) {
                if (irBuildingUpgrade.animalType == animal && irBuildingUpgrade.GetValue() > 0) {
                    capacity += (int) irBuildingUpgrade.GetValue();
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
            if (GetMaxCapacity() > 0 && GetCurrentCapacity() > 0) {
                return (GetCurrentCapacity() / (float) GetMaxCapacity()) * 100;
            } 
            return 0;
        }
    }
}
