/*
 * Shows a building's action button when a player on foot walks into this object's trigger, and
 * hides it when they leave. Entry acts only for a collider tagged "Player" that carries an
 * MgNetworkPlayer, and only while the local Player has no active vehicle. In that case it zeroes
 * four virtual input axes, starts the tutorial chosen by the building type, and asks EventsManager
 * to raise the show-button event. Exit raises the hide event for any MgNetworkPlayer collider,
 * whatever the vehicle state.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class BuildingActivator : MonoBehaviour {

    /// <summary>
    /// Assigned in the scene; it is dereferenced on every qualifying entry, so an unassigned field
    /// throws there.
    /// </summary>
    public FarmBuilding building;

    void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Player") {
            MgNetworkPlayer player = col.gameObject.GetComponent<MgNetworkPlayer>();
            // The vehicle check reads the local Player singleton, not the entering collider, so
            // being in any vehicle suppresses the button.
            if (player != null && Player.GetInstance().activeVehicle == null) {
                // VirtualAxisReference returns null for an axis that was never registered, so each
                // reset is guarded. Zeroing makes any held virtual stick or look input read zero
                // once the button appears.
                if (CrossPlatformInputManager.VirtualAxisReference("Vertical") != null) {
                    CrossPlatformInputManager.VirtualAxisReference("Vertical").Update(0);
                }

                if (CrossPlatformInputManager.VirtualAxisReference("Horizontal") != null) {
                    CrossPlatformInputManager.VirtualAxisReference("Horizontal").Update(0);
                }

                if (CrossPlatformInputManager.VirtualAxisReference("Mouse X") != null) {
                    CrossPlatformInputManager.VirtualAxisReference("Mouse X").Update(0);
                }

                if (CrossPlatformInputManager.VirtualAxisReference("Mouse Y") != null) {
                    CrossPlatformInputManager.VirtualAxisReference("Mouse Y").Update(0);
                }

                TriggerTutorial(building.buildingType);
                // isGeneric is always false here. The player passed is the one whose collider
                // entered.
                EventsManager.GetInstance().ShowBuildingButton(building, false, player);
            }
        }
    }

    void OnTriggerExit(Collider col) {
        if (col.gameObject.tag == "Player") {
            MgNetworkPlayer player = col.gameObject.GetComponent<MgNetworkPlayer>();
            // There is no vehicle check here, so a hide event is raised even when entry showed
            // nothing.
            if (player != null) {
                EventsManager.GetInstance().HideBuildingButton(building, player);
            }
        }
    }

    /// <summary>
    /// Maps a building type to a tutorial key. BARN and any type not listed start no tutorial.
    /// </summary>
    private void TriggerTutorial(FarmBuilding.buildingTypes buildingType) {
        switch (buildingType) {
            case FarmBuilding.buildingTypes.SILO:
                TutorialManager.GetInstance().TriggerTutorial("Silos");
                break;
            case FarmBuilding.buildingTypes.MANURE_CONTAINER:
                TutorialManager.GetInstance().TriggerTutorial("Manure");
                break;
            case FarmBuilding.buildingTypes.STORE_HOUSE:
                TutorialManager.GetInstance().TriggerTutorial("Storehouse");
                break;
            case FarmBuilding.buildingTypes.BARN:
                break;
            case FarmBuilding.buildingTypes.FOOD_CONTAINER:
                TutorialManager.GetInstance().TriggerTutorial("Fodder");
                break;
            case FarmBuilding.buildingTypes.GARAGE:
                TutorialManager.GetInstance().TriggerTutorial("WelcomeGame");
                break;
            case FarmBuilding.buildingTypes.SEED_CONTAINER:
                TutorialManager.GetInstance().TriggerTutorial("SeedsContainer");
                break;
            case FarmBuilding.buildingTypes.FUEL_CONTAINER:
                TutorialManager.GetInstance().TriggerTutorial("Fuel");
                break;
            case FarmBuilding.buildingTypes.COWSHED:
                TutorialManager.GetInstance().TriggerTutorial("Animals");
                break;
            case FarmBuilding.buildingTypes.MAIN_BUILDING:
                TutorialManager.GetInstance().TriggerTutorial("House");
                break;
        }
    }
}
