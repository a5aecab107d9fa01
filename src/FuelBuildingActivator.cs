/*
 * Fuel station trigger. When a vehicle enters, it checks whether the player's active vehicle or
 * its field tool can take fuel as cargo; if so, it shows the building button. Otherwise it starts
 * BuyFuel, which buys one unit through the payment system at the end of each frame. Buying goes on
 * while the station has stock and the tank is below capacity. Leaving stops the loop, and
 * purchaseSuccessful moves one unit from the station's stock into the vehicle's fuel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class FuelBuildingActivator : BuildingTrigger {

    public FarmProduct fuel;

    public override void TriggerEnter(Vehicle currentVehicle)
    {
        // Remembers the entering vehicle, so that only its own exit stops the purchase loop.
        _currentVehicle = currentVehicle;

        if (Player.GetInstance().GetActiveVehicle() != null)
        {
            bool contain = false;
            // Products are matched by name, not by reference.
            foreach (FarmProduct p in Player.GetInstance().GetActiveVehicle().vehicleObject.canPickUp)
            {
                if (p.productName == fuel.productName)
                {
                    contain = true;
                }
            }

            if (Player.GetInstance().GetActiveVehicle().fieldTool != null)
            {

                foreach (FarmProduct p in Player.GetInstance().GetActiveVehicle().fieldTool.vehicleObject.canPickUp)
                {
                    if (p.productName == fuel.productName)
                    {
                        contain = true;
                    }
                }
            }

            if (contain)
            {
                EventsManager.GetInstance().ShowBuildingButton(building, false,Player.GetInstance().networkPlayer);
            }
            else {
                // Started by name, so TriggerExit can stop it by the same string.
                StartCoroutine("BuyFuel");
            }
       
        }
    }

    Vehicle _currentVehicle;

    public override void TriggerExit(Vehicle veh)
    {
        if (_currentVehicle == veh)
        {
            StopCoroutine("BuyFuel");
        }
    }

    /// <summary>
    /// Equipment leaving stops the loop whichever vehicle entered.
    /// </summary>
    public override void TriggerExit(FarmEquipment equipment)
    {
        StopCoroutine("BuyFuel");
    }

    IEnumerator BuyFuel()
    {
        while (true)
        {
            // At most one unit is bought per frame.
            yield return new WaitForEndOfFrame();
            if (fuel.amount > 0 && _currentVehicle.currentFuel < _currentVehicle.vehicleObject.fuel)
            {
                MGPaymentSystem.getInstance().buyItem(fuel, 1, gameObject);
            }
            else
            {
                StopCoroutine("Load");
                // Ends the loop once stock runs out or the tank is full.
                break;
            }
        }
    }

    [Server]
    void purchaseSuccessful()
    {
        // Example: station stock 5 and vehicle fuel 40 become 4 and 41.
        fuel.amount--;


        _currentVehicle.currentFuel = _currentVehicle.currentFuel + 1;
        EventsManager.GetInstance().VehicleFuelChanged();
    }
}
