/*
 * Asset holding an array of FarmBuilding references.
 */
using UnityEngine;

public class MapBuildingList : ScriptableObject {

    public FarmBuilding[] buildings;

}
