/*
 * Component linking a scene object to its building definition asset.
 */
using UnityEngine;

public class FarmBuildingData : MonoBehaviour {
    public FarmBuilding building;
}
