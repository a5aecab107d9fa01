/*
 * Upgrade entry that ties a capacity value to an animal type. The value comes from the current
 * level when the upgrade has levels, and from the base value otherwise.
 */
using System;
using UnityEngine;

public class CowShedBuildingUpgrade : FarmBuildingUpgrade {
    
    public FarmAnimal animalType;

    public float GetValue() {
        if (!hasLevels) {
            return this.value;
        }
        FarmBuildingUpgradeLevel upgradeLevel = GetCurrentUpgrade();
        if (upgradeLevel != null) {
            return upgradeLevel.value;
        }

        return this.value;
    }
    
    [Serializable]
    public class AnimalUpgradeSlots {
        public FarmAnimal animal;

        public int number;
    }

    /// <summary>
    /// Compared by CowShedBuilding.GetAnimalUpgrade, where only ranks above 0 can be chosen.
    /// </summary>
    public int rank = 1;
}
