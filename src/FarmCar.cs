/*
 * Vehicle definition that adds one integer power value.
 */
using UnityEngine;

public class FarmCar : FarmVehicle {
    public int power;
}
