/*
 * Vehicle asset for tools, adding a working range and the power they need.
 */
using UnityEngine;

public class FarmTool : FarmVehicle
{
   public int range;
   public int powerNeeded=100;
}
