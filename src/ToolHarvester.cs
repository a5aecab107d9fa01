using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Tool for collecting crops, for cropharvesters
/// </summary>
public class ToolHarvester : Tool
{

	private int buildingInd = -1;
	private int prodInd = -1;

	public FarmBuilding cropContainer;
	private bool showNotification = true;

	public Plants.PlantTypes[] currentPlantTypes;

	void Update ()
	{
		
	}

	/// <summary>
	/// If the equipment is active, i.e. in working state
	/// iterate over current plant types, if the plant being tool corresponds to any type tool is set to harvest,
	/// and if, the plant is mature for harvesting, i.e. stage == 4, then harvest
	/// Also Plants.GRASS does not correspond to type and stage, thus, handle this case seperatly
	/// </summary>
	/// <param name="plant">Plant.</param>
	public override void TriggerPlantEnter(PlantObject plant) {
		if (equipment != null && equipment.isActive) {
			foreach (Plants.PlantTypes ptype in currentPlantTypes) {

				if (plant.GetPlantType() == ptype && plant.plantStage == (byte)PlantStages.ELEVATOR) {
					// Show and let harvest grass, since grass in this game represents roughage like straw
					// and hay
					if (plant.GetPlantType() == Plants.PlantTypes.GRASS) {
						plant.HarvestPlant();
						ps.Emit(((int) ps.emission.rate.constantMax));
					}
					else {
						int amount = plant.quantity;

                        // Fertilize harvester equipment mechanism
                        if (plant.isFertilized)
                        {
                            amount = Mathf.CeilToInt(amount * 1.5f);
                        }

						if (equipment.connectedParent != null) {
							
							FarmProduct product = Plants.GetInstance().GetProductByType(plant.GetPlantType());

							// Grass has weight yeild 0, thus one element needs to be return
							if (equipment.connectedParent.GetCurrentCapacity() >= amount * product.weight) {
								
								showNotification = true;
								// If vehicle is empty, or has the same type inside as harvested, harvest as usual
								if (equipment.connectedParent.cargo.Count == 0) {
									equipment.connectedParent.AddCargo (product, amount);
								} else if (equipment.connectedParent.cargo [0].farmProduct == product) {
									equipment.connectedParent.AddCargo (product, amount);
								} else {
									/// DO nothing, harvest wouldnt make sense if two types are
									/// inside linked trailers because this part of harvesting code
									/// would decrease the amount of one type, but add amount of another
									/// later
									tool.Deactivate();
									
									if (((Vehicle)equipment.connectedParent).isAIController) {
										((Vehicle)equipment.connectedParent).StopAI();
									}
									MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.TWO_TYPES_OF_CARGO);
									return;
								}
								plant.HarvestPlant();
								ps.Emit(((int) ps.emission.rate.constantMax));
							}
							else {
								// Vehicle is full of produce as indicated by its capacity
								if (tool != null) {
									if (((Vehicle)equipment.connectedParent).isAIController) {
										// Vehicle is an AI controller and has autocrop upgrade
										FarmBuildingUpgrade upgrade = FarmBuildingUpgrade.GetUpgrade("AIAutoCrop");
										if (upgrade.IsActive()) {
											if (cropContainer.GetAvaiableCapacity() > amount * product.weight) {
												BuildingProduct buildingProduct = cropContainer.GetProduct(product);
												if (buildingInd == -1) {
													FarmBuilding[] buildings = NetworkManager.singleton.GetComponent<MgNetworkManager>().buildings;
													for (int i = 0; i < buildings.Length; i++) {
														if (buildings[i] == cropContainer) {
															buildingInd = i;
															break;
														}
													}
												}
												if (prodInd == -1 || cropContainer.buildingProducts[prodInd] != buildingProduct) {
													for (int i = 0; i < cropContainer.buildingProducts.Count; i++) {
														if (cropContainer.buildingProducts[i] == buildingProduct) {
															prodInd = i;
															break;
														}
													}
												}
												if (buildingInd == -1 || prodInd == -1) {
													return;
												}
												MgNetworkPlayer.GetInstance().CallCmdAddProductToBuilding(buildingInd, prodInd, amount);
												plant.HarvestPlant();
												ps.Emit(((int) ps.emission.rate.constantMax));
											}
											else {
												tool.Deactivate();
												((Vehicle)equipment.connectedParent).StopAI();
											}
										}
										else {
											MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.AI_CROPFULL);
											tool.Deactivate();
											((Vehicle)equipment.connectedParent).StopAI();
										}
									}
									else {
										if (showNotification) {
											MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.VEHICLE_FULL);
											equipment.SendAction(FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
											showNotification = false;
										}
									}
								}

							}

						}
					}
				}
			}
		}
	} 

	public override bool IsCorrectTypeAndStage(PlantObject plant)
	{
		foreach (Plants.PlantTypes ptype in currentPlantTypes) {
			if (plant.GetPlantType() == ptype && plant.plantStage == (byte)PlantStages.ELEVATOR) {
				return true;
			}
		}

		return false;
	}
}
