using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A special Seeder that plows the land first, maybe disguise this as a class that uses the
/// Plowstage in Plants instead, as it is a flaw in the code to have seederploughing derive
/// from a seeder etc.
/// 
/// Derives from ToolSeeder to seed behaviour, depends upon that stage is at lowest point
/// </summary>
public class ToolSeederPlowing : ToolSeeder {

	SyncListCargoProduct mCargo;

	void Start () {
		mCargo = GetComponent<FarmEquipment>().cargo;
	}
		
	/// <summary>
	/// Seed plant when its type is different, when crops are in turning or mature stage, i.e. 5 and 7
	/// Currently states under grass means 0 to 4 is dirt and plowing stage
	/// </summary>
	/// <param name="plant">Plant.</param>
	public override void TriggerPlantEnter(PlantObject plant) {
		if (equipment.isActive) {
			if (IsCorrectTypeAndStage(plant)) { 
				SeedPlant(plant);
			}
		}
	}


	protected override void SeedPlant(PlantObject plant) {
		// Plow plant first
		plant.PlowPlant ();

		base.SeedPlant (plant);
	}

	public override bool IsCorrectTypeAndStage(PlantObject plant)
	{
		if (mCargo.Count > 0) {
			// Stage must be takent from some variable in the current gamestate, the current cargo
			bool correctSeed = false;
			Plants.PlantTypes type = Plants.PlantTypes.GRASS;

            // Determine what plant corresponds to the seed in selected mechanism
            switch (mCargo[0].farmProduct.name)
            {
                case "CornSeed":
                    type = Plants.PlantTypes.CORN;
                    correctSeed = true;
                    break;
                case "WheatSeed":
                    type = Plants.PlantTypes.WHEAT;
                    correctSeed = true;
                    break;
                case "RapeSeed":
                    type = Plants.PlantTypes.RAPE;
                    correctSeed = true;
                    break;
                case "GrassSeed":
                    type = Plants.PlantTypes.GRASS;
                    correctSeed = true;
                    break;
                case "BeetrootSeed":
                    type = Plants.PlantTypes.BEETROOT;
                    correctSeed = true;
                    break;
                case "PotatoSeed":
                    type = Plants.PlantTypes.POTATO;
                    correctSeed = true;
                    break;
            }

            if (correctSeed) {

				if (      // Seed a plant that is different from current type if it is in the dirt state
						  plant.GetPlantType() != type 
						  // Or seed the same type if it has reached the turning state or mature state
						  || plant.GetPlantType() == type && (plant.plantStage == (byte)PlantStages.HARVESTED || plant.plantStage == (byte)PlantStages.WINDROW)
						) {
					return true;
				}
			}
			return false;
		}
		return false;
	}
}
