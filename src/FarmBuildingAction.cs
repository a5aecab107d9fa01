/*
 * Asset naming one building action and its kind: buy, sell, put, get, upgrade, mixer or order.
 */
using UnityEngine;

public class FarmBuildingAction : ScriptableObject {
    public enum FarmBuildingActions
    {
        BUY,
        SELL,
        PUT,
        GET,
        UPGRADE,
        MIXER,
        ORDER
    };

    public FarmBuildingAction.FarmBuildingActions action;
    public string actionName;
    public string actionDescription;
}
