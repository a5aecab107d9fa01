/*
 * Action asset a vehicle offers, with an optional paired deactivate action and a UI visibility
 * flag.
 */
using UnityEngine;

public class FarmVehicleAction : ScriptableObject
{
    public enum FarmBuildingActions
    { 
        UP_DOWN,
        DISCONNECT,
        UNLOAD,
        LOAD,
        ACTIVATE,
        DEACTIVATE,
        UNLOAD_HARVESTER
    }

    public FarmBuildingActions action;

    public FarmVehicleAction deactivate;
    public bool showUI = true;
    
}
