/*
 * Fertilizes growing crop cells as the active equipment passes over them, paying for each cell
 * with Pesticide or Manure from the equipment's cargo. When no such cargo was consumed, an
 * AI-driven vehicle with the AIAutoSeeds upgrade asks for one consumption unit of productToUse
 * from aiTakeBuilding. When the refill conditions fail, the equipment is deactivated and a parent
 * vehicle's AI is stopped. IsCorrectTypeAndStage states the same cell test that TriggerPlantEnter
 * applies.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ToolSprayer : Tool
{

    public FarmBuilding aiTakeBuilding;

    public FarmProduct productToUse;

    public Transform drawPosition;

    private bool isDrawing = false;

    public float drawSize = 15f;

    private float drawTimer = 1f;

    private float drawTime = 0.5f;

    /// <summary>
    /// Index of aiTakeBuilding in the network manager's building list, found on first use; -1 until
    /// found.
    /// </summary>
    private int buildingInd = -1;

    /// <summary>
    /// Index of the matching product within aiTakeBuilding.buildingProducts; -1 until found.
    /// </summary>
    private int prodInd = -1;

    private void Start()
    {
        // check if drawPosition is defined and if not point to this.transform
        if (drawPosition == null)
        {
            drawPosition = transform;
        }
    }

    void Update()
    {

    }

    public override void TriggerPlantEnter(PlantObject plant)
    {
        if (equipment.isActive == false)
        {
            return;
        }
        // Starts as a null marker and is replaced only when a Pesticide or Manure entry is
        // consumed; later steps branch on isNull.
        CargoProduct cargo = new CargoProduct ();
        cargo.amount = 0;
        cargo.farmProduct = null;
        cargo.isNull = true;
        // Only cells with a crop, before the ELEVATOR stage and not yet fertilized qualify; any
        // other cell costs nothing.
        if (plant.plantStage < 0 || plant.plantStage >= (byte)PlantStages.ELEVATOR || plant.plantType == (sbyte)Plants.PlantTypes.NOTHING || plant.isFertilized)
        {
            return;
        }
        // Each cargo entry is checked for both products and written back at its index through
        // CargoSet; if several entries are consumed, cargo ends up holding the last one.
        for (int i = 0; i < equipment.cargo.Count; i++)
        {
            CargoProduct cargoElement;
            cargoElement = equipment.cargo [i];
            if (equipment.cargo [i].amount > 0)
            {
                if (equipment.cargo [i].farmProduct.name == "Pesticide")
                {
                    // Pesticide is reduced by its consumption per cell and triggers one particle
                    // burst sized by the emission rate's constantMax.
                    cargoElement.amount -= equipment.cargo [i].farmProduct.consumption;
                    cargo = cargoElement;
                    ps.Emit (((int)ps.emission.rate.constantMax));
                }
            }
            if (equipment.cargo [i].amount > 0)
            {
                if (equipment.cargo [i].farmProduct.name == "Manure")
                {
                    cargoElement.amount -= equipment.cargo [i].farmProduct.consumption;
                    cargo = cargoElement;
                    // Used-up manure is set to zero, and every effect listed on the equipment is
                    // stopped.
                    if (cargoElement.amount <= 0)
                    {
                        cargoElement.amount = 0;
                        for (int j = 0; j < equipment.effectsScript.effects.Length; j++)
                        {
                            equipment.StopEffect (equipment.effectsScript.effects [j].action);
                        }
                    }
                }
            }
            equipment.CargoSet (i, cargoElement);
        }
        if (cargo.isNull == false)
        {
            plant.FertilizePlant ();
        }
        if (cargo.isNull && equipment.isActive)
        {
            Vehicle parent = (Vehicle)equipment.connectedParent;
            if (parent != null)
            {
                if (parent.isAIController)
                {
                    // Refill needs the AIAutoSeeds upgrade, a take building, and at least one
                    // consumption unit in that building; each missing condition stops the AI,
                    // deactivates the equipment and sends an AI_NOSEED notification.
                    FarmBuildingUpgrade upgrade = FarmBuildingUpgrade.GetUpgrade ("AIAutoSeeds");
                    if (upgrade.IsActive (null))
                    {
                        if (aiTakeBuilding != null)
                        {
                            BuildingProduct bProduct = aiTakeBuilding.GetProduct (productToUse);
                            if (bProduct.amount >= productToUse.consumption)
                            {
                                // Indices are resolved by reference search and then reused; if
                                // either search fails, the method returns without requesting
                                // anything.
                                if (buildingInd == -1)
                                {
                                    FarmBuilding[] buildings;
                                    buildings = NetworkManager.singleton.GetComponent<MgNetworkManager> ().buildings;
                                    for (int i = 0; i < buildings.Length; i++)
                                    {
                                        if (buildings [i] == aiTakeBuilding)
                                        {
                                            buildingInd = i;
                                            break;
                                        }
                                    }
                                }
                                if (prodInd == -1)
                                {
                                    for (int j = 0; j < aiTakeBuilding.buildingProducts.Count; j++)
                                    {
                                        if (aiTakeBuilding.buildingProducts [j] == bProduct)
                                        {
                                            prodInd = j;
                                            break;
                                        }
                                    }
                                }
                                if (buildingInd == -1 || prodInd == -1)
                                {
                                    return;
                                }
                                // Requests a transfer of one consumption unit into the parent
                                // vehicle, identified by its network id.
                                MgNetworkPlayer.GetInstance ().CallCmdTransferFromBuildingToVehicle (parent.GetComponent<NetworkIdentity> ().netId.Value, buildingInd, prodInd, productToUse.consumption, false);
                            } else
                            {
                                parent.StopAI ();
                                equipment.SendAction (FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
                                MGNotifications.GetInstance ().SendNotification (MGNotifications.NotificationTypes.AI_NOSEED, null, null);
                            }
                        } else
                        {
                            parent.StopAI ();
                            equipment.SendAction (FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
                            MGNotifications.GetInstance ().SendNotification (MGNotifications.NotificationTypes.AI_NOSEED, null, null);
                        }
                    } else
                    {
                        parent.StopAI ();
                        equipment.SendAction (FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
                        MGNotifications.GetInstance ().SendNotification (MGNotifications.NotificationTypes.AI_NOSEED, null, null);
                    }
                } else
                {
                    // A player-driven vehicle that runs out is only stopped and deactivated, with
                    // no notification.
                    parent.StopAI ();
                    equipment.SendAction (FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
                }
            } else
            {
                // Equipment without a parent vehicle is just deactivated.
                equipment.SendAction (FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
            }
        }

        // An entry left at zero or below by either branch is removed from the cargo.
        if (cargo.isNull == false && cargo.amount <= 0)
        {
            equipment.CargoRemove (cargo);
        }
    }

    public override bool IsCorrectTypeAndStage(PlantObject plant)
    {
        return plant.plantStage >= 0 && plant.plantStage < (byte)PlantStages.ELEVATOR && plant.plantType != (sbyte)Plants.PlantTypes.NOTHING && !plant.isFertilized;
    }

}
