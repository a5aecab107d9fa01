/*
 * An animal product that, on each Refresh, turns elapsed time into production cycles, eats food
 * from the buildings in consume and adds output to the buildings in produce. The next due time is
 * kept in MGPlayerPrefs per product name and save slot, and the first Refresh only seeds it. Food
 * is taken in consume order until one source can cover the rest, and the multipliers of what was
 * eaten are averaged to scale modified outputs. Output is capped by the target building's free
 * space, with a SPACE_FULL notification when capped. totalRefreshTime is copied from refreshTime
 * on Awake and on every coin change.
 */
using UnityEngine;

public class FarmAnimal : FarmProduct {
    [System.Serializable]
    public class FarmProductConsume
    {
        public FarmProduct product;
        public FarmBuilding building;
        public int units = 1;
        public float multiplayer = 1;
    }
    [System.Serializable]
    public class FarmProductProduce
    {
        public FarmProduct product;
        public bool isModified;
        public FarmBuilding building;
        public int units = 1;
    }
    [System.Serializable]
    public class FarmProductData
    {
        public FarmProduct consume;
        public FarmProduct produce;
        public FarmBuilding produceBuilding;
        public int consumeUnits;
        public int produceUnits;
    }

    public FarmBuilding building;
    public float lastValue;
    [HideInInspector]
    public bool hasFood;
    [HideInInspector]
    public bool throwFoodNotification;
    /// <summary>
    /// Food sources are tried in array order; an empty array means the animal produces without
    /// eating, at multiplier 1.
    /// </summary>
    public FarmAnimal.FarmProductConsume[] consume = null;
    public FarmAnimal.FarmProductProduce[] produce;
    public FarmAnimal.FarmProductData[] products;
    public int refreshTime;
    public FarmBuildingUpgrade upgrade;
    /// <summary>
    /// Cycle length in seconds used by Refresh; it must be non-zero before Refresh divides by it.
    /// </summary>
    private int totalRefreshTime;

    private void Awake()
    {
        CheckUpgrades();
    }

    private void OnEnable()
    {
        MGPaymentSystem.OnCoinChange += CheckUpgrades;
        EventsManager.OnGameStarted += SendNotifications;
    }

    private void OnDisable()
    {
        MGPaymentSystem.OnCoinChange -= CheckUpgrades;
        EventsManager.OnGameStarted -= SendNotifications;
    }

    public FarmProductProduce GetProductProduct(FarmProduct prod)
    {
        foreach (FarmProductProduce item in produce)
        {
            if (item.product == prod)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the largest multiplier among foods still in stock, never less than 1; each consume
    /// entry's building must hold a stock entry for its product.
    /// </summary>
    public float GetCurrentMultiplier()
    {
        float multiplier = 1;

        foreach (FarmAnimal.FarmProductConsume cProduct in consume)
        {
            BuildingProduct foodBProduct = cProduct.building.GetProduct(cProduct.product);

            if (foodBProduct.amount > 0)
            {
                if (cProduct.multiplayer > multiplier)
                {
                    multiplier = cProduct.multiplayer;
                }
            }
        }

        return multiplier;
    }

    private void CheckUpgrades()
    {
        totalRefreshTime = refreshTime;
    }

    public void Refresh()
    {
        if (productName != string.Empty)
        {
            throwFoodNotification = false;
            BuildingProduct animalProduct = building.GetProduct(this);
            System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            int timestamp = System.Convert.ToInt32((System.DateTime.UtcNow - epochStart).TotalSeconds);

            // The first Refresh for this product and slot only schedules the next due time and
            // produces nothing.
            if (!MGPlayerPrefs.HasKey("building_" + productName + "_" + GameController.getInstance().currentSlot + "_next_update"))
            {
                MGPlayerPrefs.SetInt("building_" + productName + "_" + GameController.getInstance().currentSlot + "_next_update", (timestamp + totalRefreshTime));

                return;
            }

            int nextUpdate = MGPlayerPrefs.GetInt("building_" + productName + "_" + GameController.getInstance().currentSlot + "_next_update");

            if (nextUpdate > timestamp)
            {
                return;
            }

            // Whole elapsed cycles plus the one that just came due, in integer arithmetic: refresh
            // 60 s, due at 1000, now 1130 gives 130 / 60 = 2, plus 1 = 3 cycles.
            int produceAmount = System.Convert.ToInt32((timestamp - nextUpdate) / totalRefreshTime) + 1;
            int aproduceAmount = produceAmount;
            int foodAmount = 0;
            int continuedProduceAmount = 0;
            int consumedUnits = 0;
            float multiplier = 0;

            if (consume.Length > 0)
            {
                // Assume no food until some source covers the remaining need; the animal count
                // below is this animal's stock amount in its building.
                hasFood = false;
                throwFoodNotification = true;

                foreach (FarmAnimal.FarmProductConsume cProduct in consume)
                {
                    BuildingProduct foodBProduct = cProduct.building.GetProduct(cProduct.product);
                    foodAmount += foodBProduct.amount;

                    // Need is cycles × animals × units; a source that cannot cover it is emptied
                    // and the remaining cycles are reduced. Example: 3 cycles, 2 animals, units 1
                    // gives need 6; a source holding 4 yields 4 / (1 × 2) = 2, leaving 1 cycle for
                    // the next source.
                    if (aproduceAmount * animalProduct.amount * cProduct.units > foodBProduct.amount)
                    {
                        int unitsFood = Mathf.RoundToInt(foodBProduct.amount / (cProduct.units * animalProduct.amount));
                        consumedUnits += unitsFood;

                        foodBProduct.amount = 0;
                        aproduceAmount -= unitsFood;
                        multiplier += unitsFood * cProduct.multiplayer;

                        if (continuedProduceAmount >= produceAmount)
                        {
                            continuedProduceAmount = produceAmount;
                            break;
                        }

                        continue;
                    }

                    // This source covers the rest, so the full cycle count is produced and the
                    // loop stops; continuing the example, a second source holding 10 loses 2 and
                    // consumedUnits becomes 4.
                    consumedUnits += (aproduceAmount * animalProduct.amount) * cProduct.units;

                    foodBProduct.amount -= (aproduceAmount * animalProduct.amount) * cProduct.units;

                    if (foodBProduct.amount < 0)
                    {
                        foodBProduct.amount = 0;
                    }

                    multiplier += ((aproduceAmount * animalProduct.amount) * cProduct.units) * cProduct.multiplayer;
                    continuedProduceAmount = produceAmount;
                    hasFood = true;
                    throwFoodNotification = false;

                    break;
                }

                if (consumedUnits > 0)
                {
                    // Weighted average of the multipliers: 2 units at 1.5 and 2 at 1 give (3 + 2)
                    // / 4 = 1.25.
                    multiplier = multiplier / consumedUnits;
                }
                else
                {
                    multiplier = 0;
                }
            }
            else
            {
                // No food requirement, so every cycle produces at multiplier 1.
                continuedProduceAmount = produceAmount;
                multiplier = 1;
            }

            float m = 0;

            foreach (FarmAnimal.FarmProductProduce pProduct in produce)
            {
                // Outputs whose building has no free non-animal space are skipped entirely, animal
                // outputs included.
                if (pProduct.building.GetAvaiableCapacity() > 0)
                {
                    m = multiplier;

                    // Only outputs flagged isModified are scaled by the food multiplier.
                    if (!pProduct.isModified)
                    {
                        m = 1;
                    }

                    BuildingProduct produceBProduct = pProduct.building.GetProduct(pProduct.product);
                    bool isAnimal = pProduct.product is FarmAnimal;

                    // Non-animal output that would exceed free space adds only as many units as
                    // fit, free space divided by weight in integers, e.g. 25 free at weight 2 adds
                    // 12.
                    if (!isAnimal && (pProduct.units * continuedProduceAmount * animalProduct.amount * pProduct.product.weight * m) > pProduct.building.GetAvaiableCapacity() && pProduct.building.GetAvaiableCapacity() > 0)
                    {
                        produceBProduct.amount += Mathf.RoundToInt(pProduct.building.GetAvaiableCapacity() / pProduct.product.weight);
                        MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.SPACE_FULL, pProduct.building, pProduct.product);
                    }
                    else if (isAnimal && (pProduct.units * continuedProduceAmount * animalProduct.amount * m) >= pProduct.building.GetAvaiableAnimalCapacity((FarmAnimal)pProduct.product) && pProduct.building.GetAvaiableAnimalCapacity((FarmAnimal)pProduct.product) > 0)
                    {
                        // Animal output that reaches the free places for that animal fills them
                        // exactly and reports SPACE_FULL.
                        produceBProduct.amount += pProduct.building.GetAvaiableAnimalCapacity((FarmAnimal)pProduct.product);
                        MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.SPACE_FULL, pProduct.building, pProduct.product);
                    }
                    else
                    {
                        // Output fits here; a zero multiplier is treated as 1, and a zero cycle
                        // count falls back to consumedUnits, so when no source covered the need,
                        // output follows what was eaten, and is zero when nothing was.
                        if (m == 0)
                        {
                            m = 1;
                        }

                        if (continuedProduceAmount == 0)
                        {
                            continuedProduceAmount = consumedUnits;
                        }

                        produceBProduct.amount += Mathf.RoundToInt(continuedProduceAmount * animalProduct.amount * pProduct.units * m);
                    }
                }
            }

            // The next due time counts from now, so a partial cycle is dropped: in the 3-cycle
            // example the next update is 1130 + 60 = 1190, not 1180.
            MGPlayerPrefs.SetInt("building_" + productName + "_" + GameController.getInstance().currentSlot + "_next_update", (timestamp + totalRefreshTime));

            return;
        }

        // Reached only when productName is empty.
        throw new System.Exception("Undefined building name");
    }

    /// <summary>
    /// On game start, warns for each output building that has no free space left.
    /// </summary>
    private void SendNotifications()
    {
        for (int j = 0; j < produce.Length; j++)
        {
            if (produce[j].building.GetAvaiableCapacity() <= 0)
            {
                MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.SPACE_FULL, produce[j].building, produce[j].product);
            }
        }
    }
}
