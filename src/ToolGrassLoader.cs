using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Loads grain on loaderwagon objects, loader wagon
/// </summary>
public class ToolGrassLoader : Tool {

	private int grassProduction = 18;
	private int strawProduction = 18;

	/// <summary>
	/// Straw and hay products of the trailer
	/// </summary>
	public FarmProduct straw;
	public FarmProduct hay;

	private Plant lastPlant;

	/// <summary>
	/// Draw position. Location of plant position?
	/// </summary>
	public Transform drawPosition;
	public float drawSize = 5f;

	private float drawTimer = 0.5f;

	private bool isDrawing;

	// Use this for initialization
	void Start () {
		// If drawPosition is not set, assume it is transform of trigger
		if (drawPosition == null) {
			drawPosition = transform;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	private HashSet<Plant> loadedPlants = new HashSet<Plant>();

	public override void TriggerPlantEnter(PlantObject plant) {
		if (equipment.isActive) {
			if (plant.plantStage == (byte)PlantStages.WINDROW || plant.plantStage == (byte)PlantStages.HARVESTED) {
				if (plant.GetPlantType() == Plants.PlantTypes.GRASS) {
					LoaderAction(plant);
				} 
			}
		}
	}

	public override bool IsCorrectTypeAndStage(PlantObject plant) {
		return (plant.plantStage == (byte)PlantStages.WINDROW || plant.plantStage == (byte)PlantStages.HARVESTED) && plant.GetPlantType() == Plants.PlantTypes.GRASS;
	}

	/// <summary>
	/// Loads grass of stage 5 as its product and grass of stage 7 as hay into the connected vehicle
	/// </summary>
	public void LoaderAction(PlantObject plant) {
		if (equipment.isActive) {
			if (plant.plantStage == (byte)PlantStages.HARVESTED && plant.GetPlantType() == Plants.PlantTypes.GRASS && equipment.connectedParent != null) {
				equipment.connectedParent.AddCargo(Plants.GetInstance().GetProductByType(plant.GetPlantType()), plant.quantity);
				plant.BalerPlant();
			}
			if (plant.plantStage == (byte)PlantStages.WINDROW && plant.GetPlantType() == Plants.PlantTypes.GRASS && equipment.connectedParent != null) {
				equipment.connectedParent.AddCargo(hay, plant.quantity);
				plant.BalerPlant();
			}
		}
	}
}
