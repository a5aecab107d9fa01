/*
 * Seeds plowed dirt plants from the equipment's seed cargo and handles running out. SeedPlant maps
 * the first cargo slot with a positive amount to a plant type, seeds the plant and deducts that
 * seed's consumption, then drops emptied slots. When the cargo is empty, an AI vehicle with the
 * AIAutoSeeds upgrade requests 100 more of the last seed from aiTakeBuilding if it holds over 100;
 * the other outcomes send a deactivate action.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

/// <summary>
/// Tool for seeding crop fields
/// </summary>
public class ToolSeeder : Tool {


	public FarmBuilding aiTakeBuilding;
	public float drawSize = 15f;
	/// <summary>
	/// Keeps its value between calls, so a seed name that matches no case reuses the previous type.
	/// </summary>
	private Plants.PlantTypes currentPlantType;

	/// <summary>
	/// Indices into the network manager's buildings and aiTakeBuilding's products, found once and
	/// then reused for every later transfer request.
	/// </summary>
	private int buildingInd = -1;
	private int prodInd = -1;

	private FarmProduct lastUsedSeed;

	void Start()
	{
	}

	void Update()
	{
	}

	public override void TriggerPlantEnter(PlantObject plant) {
		if (equipment.isActive && plant.plantType == (int)Plants.PlantTypes.DIRT && plant.plantStage == (byte)PlantStages.PLOWED) {
			SeedPlant(plant);
		}
	}

	protected virtual void SeedPlant(PlantObject plant) {
		HashSet<CargoProduct> remove = new HashSet<CargoProduct>();
		// Only one slot is spent per plant: the loop breaks after the first slot with seed, and
		// slots at zero or below before it are queued for removal.
		for (int i = 0; i < equipment.cargo.Count; i++) {
			// Check if there is enough cargo
			if (equipment.cargo[i].amount > 0) {

                // Determine what plant corresponds to the seed in selected mechanism
                switch (equipment.cargo[i].farmProduct.name)
                {
                    case "CornSeed":
                        currentPlantType = Plants.PlantTypes.CORN;
                        break;
                    case "WheatSeed":
                        currentPlantType = Plants.PlantTypes.WHEAT;
                        break;
                    case "RapeSeed":
                        currentPlantType = Plants.PlantTypes.RAPE;
                        break;
                    case "GrassSeed":
                        currentPlantType = Plants.PlantTypes.GRASS;
                        break;
                    case "BeetrootSeed":
                        currentPlantType = Plants.PlantTypes.BEETROOT;
                        break;
                    case "PotatoSeed":
                        currentPlantType = Plants.PlantTypes.POTATO;
                        break;
                }

                // Carry over plant transition to server with new state for object
                // that represents a plant
                plant.SetPlant(currentPlantType);
                plant.SeedPlant();

                plant.plantType = (sbyte)currentPlantType;
                // The byte cast keeps the low 8 bits, so a production of 300 would store 44.
                plant.quantity = (byte)equipment.cargo[i].farmProduct.production;

                lastUsedSeed = equipment.cargo[i].farmProduct;

                CargoProduct cp = equipment.cargo[i];
                cp.amount -= equipment.cargo[i].farmProduct.consumption;
                ps.Emit(((int)ps.emission.rate.constantMax));

                equipment.CargoSet(i, cp);

                // Added after the write-back, so if consumption took the amount to zero, e.g. 5
                // minus 5, the slot is removed below.
                remove.Add (equipment.cargo[i]);
                break;
            } else {
				remove.Add(equipment.cargo[i]);
			}
		}

		// Remove empty cargo slots
		if (remove.Count > 0) {
			// The HashSet skips duplicates; only entries whose amount is zero or less are removed,
			// so a partly used slot stays.
			foreach (CargoProduct cargoP in remove) {
				// Find corresponding slot then delete
				if (cargoP.amount <= 0) {
					equipment.CargoRemove(cargoP);
				}
			}
		}

		// If the connected vehicle is an AI-Controller, pull seeds from its upgraded crop-container
		if (equipment.cargo.Count == 0 && equipment.isActive) {
			Vehicle vehicle = (Vehicle)equipment.connectedParent;
			if (vehicle != null) {
				if (vehicle.isAIController) { 
					FarmBuildingUpgrade upgrade = FarmBuildingUpgrade.GetUpgrade("AIAutoSeeds");
					if (upgrade.IsActive()) {
						// Actually take seed
						if (aiTakeBuilding != null && currentPlantType != Plants.PlantTypes.DIRT) {
							BuildingProduct buildingProduct = aiTakeBuilding.GetProduct(lastUsedSeed);
							// Strictly more than 100 is needed, so a building holding exactly 100
							// counts as out of seed.
							if (buildingProduct.amount > 100) {
								if (buildingInd == -1) {
									FarmBuilding[] buildings = NetworkManager.singleton.GetComponent<MgNetworkManager>().buildings;
									for (int i = 0; i < buildings.Length; i++) {
										if (buildings[i] == aiTakeBuilding) {
											buildingInd = i;
											break;
										}
									}
								}
								if (prodInd == -1) {
									for (int i = 0; i < aiTakeBuilding.buildingProducts.Count; i++) {
										if (aiTakeBuilding.buildingProducts[i] == buildingProduct) {
											prodInd = i;
											break;
										}
									}
								}
								// If either lookup failed, the method returns with the equipment
								// still active and no request sent.
								if (buildingInd == -1 || prodInd == -1) {
									return;
								}
								MgNetworkPlayer.GetInstance().CallCmdTransferFromBuildingToVehicle(vehicle.GetComponent<NetworkIdentity>().netId.Value, buildingInd, prodInd, 100, false);
							} else {
								vehicle.StopAI();
								equipment.SendAction(FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
								MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.AI_NOSEED);
							}
						} else {
							vehicle.StopAI();
							equipment.SendAction(FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
							MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.AI_NOSEED);
						}
					} else {
						vehicle.StopAI();
						equipment.SendAction(FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
						MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.AI_NOSEED);
					}
				} 
				else {
					// A manual vehicle also has isActive cleared here, unlike the AI branches,
					// which only stop the AI and send the action.
					equipment.isActive = false;
					equipment.SendAction(FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
					MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.NO_SEEDS);
				}
			}
			else {
				equipment.SendAction(FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
			}
		}


	}

	/// <summary>
	/// Matches the check TriggerPlantEnter makes before seeding.
	/// </summary>
	public override bool IsCorrectTypeAndStage(PlantObject plant)
	{
		return plant.plantType == (int)Plants.PlantTypes.DIRT && plant.plantStage == (byte)PlantStages.PLOWED;
	}
}
