/*
 * Base component for building zones that react to a vehicle's checkbox collider. Entry resolves
 * the vehicle from the collider's parents, or else from the local player's active vehicle, and
 * filters it by acceptedTags. It then starts a coroutine that, at the end of the frame, calls the
 * subclass's TriggerEnter once, when one of the vehicle's Checkboxes is ready. Exit resolves the
 * vehicle, falling back to the connected parent of an attached piece of equipment, and calls
 * TriggerExit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public abstract class BuildingTrigger : NetworkBehaviour {

    public enum TriggerTypes {
        DEFAULT,
        SILOS,
        SILOS_LOAD,
        HARVESTER
    }

    public List<FarmProduct> productsGet;
    
    public List<FarmProduct> productsPut;

    public FarmBuilding building;

    public bool checkAngle;

    public bool checkDirection;

    /// <summary>
    /// When empty, any checkbox is accepted as DEFAULT. Otherwise only a checkbox whose triggerType
    /// is listed proceeds.
    /// </summary>
    public TriggerTypes[] acceptedTags;

    /// <summary>
    /// Set after TriggerEnter and cleared on every exit path that reaches TriggerExit, so
    /// TriggerEnter can't fire twice without an exit in between.
    /// </summary>
    public bool isActive;

    public float minSpeed = -1;

    private List<FarmProduct> currentCargo;
    
    private List<FarmProduct> currentSellCargo;
    
    private TriggerTypes _currentTriggerType;
    
    protected Checkboxes currentCheckboxes;

    private Vehicle currentVehicle;

    public abstract void TriggerEnter(Vehicle currentVehicle);

    private void OnTriggerEnter(Collider col) {
        Checkbox isCheckbox = col.GetComponent<Checkbox>();
        if (isCheckbox == null) return;
        
        currentVehicle = col.GetComponentInParent<Vehicle>();
        if (currentVehicle == null && Player.GetInstance() != null) {
            currentVehicle = Player.GetInstance().activeVehicle;
        }
        if (acceptedTags.Length > 0) {
            foreach (TriggerTypes tag in acceptedTags) {
                if (isCheckbox.triggerType == tag) {
                    _currentTriggerType = tag;
                    StartCoroutine("CheckTrigger");
                    break;
                }
            }
        } else {
            _currentTriggerType = TriggerTypes.DEFAULT;
            StartCoroutine("CheckTrigger");
        }
    }

    private IEnumerator CheckTrigger() {
        // Copied before the wait because another entry during the frame overwrites currentVehicle.
        // _currentTriggerType is still read after the wait, so that value does reflect the latest
        // entry.
        Vehicle tempVeh = currentVehicle;
        yield return new WaitForEndOfFrame();
        if (tempVeh != null) {
            foreach (Checkboxes checkbox in tempVeh.GetCheckboxes()) {
                if (!isActive && checkbox.isReady(_currentTriggerType)) {
                    TriggerEnter(tempVeh);
                    isActive = true;
                    break;
                }
            }
        }
    }

    public abstract void TriggerExit(Vehicle currentVehicle);

    private void OnTriggerExit(Collider col) {
        Checkbox isCheckbox = col.GetComponent<Checkbox>();
        if (isCheckbox == null) return;
        Vehicle tempVeh = col.GetComponentInParent<Vehicle>();
        FarmEquipment tempEqp = col.GetComponentInParent<FarmEquipment>();
        // With no Vehicle on the collider, equipment that has a connected parent borrows the
        // parent's Vehicle. Any other case calls the equipment overload at once, skipping the tag
        // check; tempEqp may be null there.
        if (tempVeh == null) {
            if (tempEqp != null && tempEqp.connectedParent != null) {
                if (tempEqp.connectedParent != null) {
                    tempVeh = tempEqp.connectedParent.GetComponent<Vehicle>();
                }
            } else {
                isActive = false;
                TriggerExit(tempEqp);
                return;
            }

            // A parent without a Vehicle component falls back to the local player's active
            // vehicle.
            if (tempVeh == null) {
                tempVeh = Player.GetInstance().activeVehicle;
            }
        }
        if (acceptedTags.Length > 0) {
            foreach (TriggerTypes tag in acceptedTags) {
                if (isCheckbox.triggerType == tag) {
                    isActive = false;
                    TriggerExit(tempVeh);
                    break;
                }
            }
        } else {
            isActive = false;
            TriggerExit(tempVeh);
        }
    }

    protected List<FarmProduct> ShowUnload() {
        return null;
    }

    /// <summary>
    /// Does nothing by default; subclasses override it to handle equipment leaving on its own.
    /// </summary>
    public virtual void TriggerExit(FarmEquipment equipment) {
        
    }
}
