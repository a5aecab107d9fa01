/*
 * Asset grouping vehicles into one full list and per-type lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class FarmVehiclesList : ScriptableObject
{
    public FarmVehicle[] vehicles;
    public FarmVehicle[] tractors;
    public FarmVehicle[] tractorsAdOns;
    public FarmVehicle[] harvesters;
    public FarmVehicle[] harvesterAdOns;
    public FarmVehicle[] other;

    /// <summary>
    /// Only drops null entries from vehicles, keeping the order; the per-type arrays are untouched.
    /// </summary>
    public void Reorder()
    {
        List<FarmVehicle> l = new List<FarmVehicle>(vehicles);
        l.RemoveAll(n => n == null);
        vehicles = l.ToArray();
    }
}
