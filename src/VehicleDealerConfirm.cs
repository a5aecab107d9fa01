/*
 * Popup that shows a vehicle's name and opens through the Animator's Open flag, either at once or
 * after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class VehicleDealerConfirm : MonoBehaviour
{
    public Text vehicleName;
   
    public void Show(FarmVehicle vehicle)
    {
        vehicleName.text = vehicle.vehicleName;
        GetComponent<Animator>().SetBool("Open", true);       
    }

    /// <summary>
    /// Starts a coroutine that waits the given number of seconds and then calls Show. Unity stops
    /// the coroutine if this object is deactivated first.
    /// </summary>
    public void ShowDelayed(FarmVehicle vehicle, float time)
    {
        StartCoroutine(WaitForShow(vehicle, time));
    }

    IEnumerator WaitForShow(FarmVehicle vehicle, float time)
    {
        yield return new WaitForSeconds(time);
        Show(vehicle);
    }

    public void Hide()
    {
        GetComponent<Animator>().SetBool("Open", false);
    }
}
