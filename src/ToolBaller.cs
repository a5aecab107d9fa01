using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Tool for collecting hay or grass bale objects, ballers
/// </summary>
public class ToolBaller : Tool {

	[HideInInspector]
	public int tmpCapacity = 0;
	private int tmpMaxCapacityGrass = 1622;
    private int tmpMaxCapacityWheat = 2400;

	/// <summary>
	/// Spawn point for container until it is fills up
	/// </summary>
	public GameObject bale;
	public Transform baleSpawnPosition;
	/// <summary>
	/// When the engine spawned bale is full it will be moved to this position
	/// </summary>
	public Transform baleEndPosition;

	public Plants.PlantTypes baleType = Plants.PlantTypes.WHEAT;
	private int mGrassGathered = 0, mHayGathered = 0;
	private bool hasBale = false;

	private int currentMaxCapacity = 1622;

	void Start()
	{
	}

	/// <summary>
	/// Precondition change in fixed, baleling bools should be made flags
	/// </summary>
	/// <param name="plant">Plant.</param>
	public override void TriggerPlantEnter(PlantObject plant) {
		if (equipment.isActive && IsCorrectTypeAndStage(plant)) {
			FarmProduct plantProduct = Plants.GetInstance().GetProductByType(plant.GetPlantType());
			SyncListCargoProduct c = equipment.cargo;

			// If it is the first plant collected
			if (c.Count == 0) {
				equipment.connectedParent.AddCargo(plantProduct, plant.quantity);
			} else {
				// If otherwise just pretend it is of the first type found in arsenal
				/// Possibility of problem here if there are more than 1 element in arsenal
				equipment.connectedParent.AddCargo(c[0].farmProduct, plant.quantity);
			}
			if (c.Count > 1) {
				int count = 0;
				for (int i = 0; i < c.Count; i++) {
					count += c[i].amount;
				}
				c.Clear();
				equipment.connectedParent.AddCargo(plantProduct, count);
			}

			// If there is no baleling
			if (!hasBale) {
				baleType = plant.GetPlantType();
				currentMaxCapacity = baleType == Plants.PlantTypes.GRASS ? tmpMaxCapacityGrass : tmpMaxCapacityWheat;
				tmpCapacity += plant.quantity;
				plant.BalerPlant();
		
				if (baleType == Plants.PlantTypes.GRASS) {
					mGrassGathered += plant.quantity;
					ps.Emit(((int) ps.emission.rate.constantMax));
				} else {
					mHayGathered += plant.quantity;
                    ps.Emit(((int)ps.emission.rate.constantMax));
                } 
			} else {
				tmpCapacity += plant.quantity;
				plant.BalerPlant ();

				if (plant.GetPlantType() == Plants.PlantTypes.GRASS) {
					mGrassGathered += plant.quantity;
					ps.Emit(((int) ps.emission.rate.constantMax));
					if (mGrassGathered > mHayGathered
						&& baleType != Plants.PlantTypes.GRASS) {
						Vector3 pos = bale.transform.position;
						Quaternion rot = bale.transform.rotation;
						Destroy (bale);
						baleType = Plants.PlantTypes.GRASS;
						bale = GameObject.Instantiate (Plants.GetInstance().grassBaleObject, pos, rot);
					}
				} else {
					mHayGathered += plant.quantity;
					ps.Emit(((int) ps.emission.rate.constantMax));
					if (mHayGathered > mGrassGathered
						&& baleType == Plants.PlantTypes.GRASS) {
						Vector3 pos = bale.transform.position;
						Quaternion rot = bale.transform.rotation;
						Destroy (bale);
						baleType = plant.GetPlantType();
						bale = GameObject.Instantiate (Plants.GetInstance().baleObject, pos, rot);

					}
				}

			}

		}
	}

	public override bool IsCorrectTypeAndStage(PlantObject plant)
	{
		return (plant.plantStage == (byte)PlantStages.WINDROW || plant.plantStage == (byte)PlantStages.HARVESTED) && (plant.GetPlantType() == Plants.PlantTypes.GRASS
			|| plant.GetPlantType() == Plants.PlantTypes.WHEAT
			|| plant.GetPlantType() == Plants.PlantTypes.CORN
			|| plant.GetPlantType() == Plants.PlantTypes.RAPE);
	}

	/// <summary>
	/// If containers are empty, spawn in bale
	/// Move the bale according to treshold
	/// when it reaches treashold, spawn new bale
	/// Container should now be erased
	/// </summary>
	void Update () {
		if (equipment.isActive) {
			
			if (!hasBale) {
				if (equipment.cargo.Count > 0) {
					GenerateBale();
                   
                }
            }
            

            if (hasBale) {
                bale.transform.position = Vector3.Lerp (baleSpawnPosition.position, baleEndPosition.position, (equipment.cargo[0].amount - 1) / ((float)currentMaxCapacity));
			}
			if (hasBale) {
				if (equipment.cargo [0].amount >= currentMaxCapacity) {
					hasBale = false;
					tmpCapacity = 0;
					bale.GetComponent<Rigidbody> ().isKinematic = false;
					bale.GetComponent<Rigidbody> ().useGravity = true;
					bale.GetComponent<Bale> ().isActive = true;
					bale.GetComponent<Collider> ().enabled = true;
					bale.transform.parent = null;
					equipment.cargo.Clear ();
				}
			}
		}
	}

	private void GenerateBale()
	{
		if (baleType == Plants.PlantTypes.GRASS) {
			bale = GameObject.Instantiate(Plants.GetInstance().grassBaleObject, baleSpawnPosition.position, baleSpawnPosition.rotation);
		} else {
			bale = GameObject.Instantiate(Plants.GetInstance().baleObject, baleSpawnPosition.position, baleSpawnPosition.rotation);
		}
		bale.transform.parent = this.gameObject.transform;
		bale.GetComponent<Collider>().enabled = false;
		hasBale = true;
		mHayGathered = mGrassGathered = 0;
	}
}
