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
				if (plant.plantType != 0 && plant.plantStage > 0 || plant.plantType == 0  && plant.plantStage == 6) {
					plant.PlowPlant();
					ps.Emit(((int) ps.emission.rate.constantMax));
				}
			}
			else {
				plant.PlowPlant();
				if (plant.plantStage != 0) {
					ps.Emit(((int) ps.emission.rate.constantMax));
				}
			}
		}
	}

	public override bool IsCorrectTypeAndStage(PlantObject plant)
	{
		return !(plant.plantType == 0 && plant.plantStage == 0);
	}
}
