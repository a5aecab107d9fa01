/*
 * Asset that holds an array of FarmBuilding references as shared data.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BuildingList : ScriptableObject {
    public FarmBuilding[] buildings;
}
