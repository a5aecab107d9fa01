/*
 * Plows plants its trigger meets while the equipment is active. With restrict set, only crops past
 * PLOWED or empty NOTHING tiles are plowed; otherwise every plant is plowed, with particles unless
 * the stage read after plowing is PLOWED.
 */
using UnityEngine;

public class PlowTool : Tool
{

	public bool restrict = false;

	public PlowTool()
	{
		
	}

	public override void TriggerPlantEnter(PlantObject plant) {
		if (equipment.isActive) {
			if (restrict) {
				if (plant.plantType != (sbyte)Plants.PlantTypes.NOTHING && plant.plantStage > (byte)PlantStages.PLOWED || plant.plantType == (sbyte)Plants.PlantTypes.NOTHING  && plant.plantStage == (byte)PlantStages.EMPTY) {
					plant.PlowPlant();
					ps.Emit(((int) ps.emission.rate.constantMax));
				}
			}
			else {
				plant.PlowPlant();
				if (plant.plantStage != (byte)PlantStages.PLOWED) {
					ps.Emit(((int) ps.emission.rate.constantMax));
				}
			}
		}
	}

	public override bool IsCorrectTypeAndStage(PlantObject plant)
	{
		return !(plant.plantType == (sbyte)Plants.PlantTypes.NOTHING && plant.plantStage == (byte)PlantStages.PLOWED);
	}
}
