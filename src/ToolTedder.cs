/*
 * Gathers cut crop from full cells the active equipment crosses and drops the gathered amount onto
 * one cell. Each qualifying cell adds its quantity to a running total and is baled, while the cell
 * closest to the tedder collider since the last reset is tracked by distance. Once the collider's
 * isTriggered flag is set, the total goes to that cell's TedderPlant and Reset clears the state.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ToolTedder : Tool
{

    private int mQuantity = 0;

    private sbyte mLastType = (sbyte)Plants.PlantTypes.NOTHING;

    private byte mLastStage;

    private int mClosestIndex;

    private float mMinDist = float.MaxValue;

    public ToolTedderCollider tedderCol;

    private void Start()
    {
        Reset();
    }

    /// <summary>
    /// Clears the total, type, distance and trigger flag; mClosestIndex and mLastStage keep their
    /// values until overwritten.
    /// </summary>
    private void Reset()
    {
        mQuantity = 0;
        mLastType = (sbyte)Plants.PlantTypes.NOTHING;
        mMinDist = float.MaxValue;
        tedderCol.isTriggered = false;
    }
 
    public override void TriggerPlantEnter(PlantObject plant)
    {
		if (equipment.isActive == false)
        {
            return;
        }
        Field plantField = plant.currentField;
        // Distance is measured in the horizontal plane only.
        float dist = (plant.position - VectorUtils.xz (tedderCol.transform.position)).magnitude;
        if (dist < mMinDist)
        {
            mClosestIndex = plant.index;
            mMinDist = dist;
        }
        if (IsCorrectTypeAndStage (plant))
        {
            // The last qualifying cell decides type and stage: 9 grass followed by 6 wheat drops
            // 15 as wheat.
            mQuantity += plant.quantity;
            mLastType = plant.plantType;
            mLastStage = plant.plantStage;

            plant.BalerPlant();
            ps.Emit (((int)ps.emission.rate.constantMax));
        }

        if (tedderCol.isTriggered && mQuantity > 0)
        {
            if (mLastType != (sbyte)Plants.PlantTypes.NOTHING)
            {
                if (mClosestIndex > -1 && mClosestIndex < plant.currentField.data.Length)
                {
                    plant.currentField.data [mClosestIndex].TedderPlant (mQuantity, mLastType, mLastStage);
                }

                Reset ();
            } else
            {
                Reset ();
            }
        }
    }

    public override bool IsCorrectTypeAndStage(PlantObject plant)
    {
        // Only full cells qualify: grass at 9, wheat and corn at 6, rape at 3. A cell that
        // received a drop, e.g. 18 grass, no longer matches and is not picked up again.
        return ((plant.plantStage == (byte)PlantStages.WINDROW || plant.plantStage == (byte)PlantStages.HARVESTED) && plant.GetPlantType() == Plants.PlantTypes.GRASS && plant.quantity == 9)
            || (plant.plantStage == (byte)PlantStages.HARVESTED && plant.GetPlantType() == Plants.PlantTypes.WHEAT && plant.quantity == 6)
            || (plant.plantStage == (byte)PlantStages.HARVESTED && plant.GetPlantType() == Plants.PlantTypes.CORN && plant.quantity == 6)
            || (plant.plantStage == (byte)PlantStages.HARVESTED && plant.GetPlantType() == Plants.PlantTypes.RAPE && plant.quantity == 3);
    }

    public void TriggerTedderPlantEnter(Plant plant)
    {
        if (equipment.isActive == false)
        {
            return;
        }
    }

    private void Tedder(PlantObject plant)
    {
    }
}
