/*
 * Switches a vehicle's lights as two groups: the projector together with the flares array, and the
 * red flares array on its own.
 */
using UnityEngine;

public class VehicleLight : MonoBehaviour
{
    public Projector projector;
    public GameObject[] flares;
    public GameObject[] flaresRed;
    public void TurnOnRed()
    {
        foreach(GameObject g in flaresRed)
        {
            g.SetActive(true);
        }
    }
    public void TurnOffRed()
    {
        foreach (GameObject g in flaresRed)
        {
            g.SetActive(false);
        }
    }
    public void TurnOn()
    {
        // The projector is enabled together with the flares, and TurnOff disables it the same way.
        projector.enabled = true;
        foreach(GameObject g in flares)
        {
            g.SetActive(true);
        }
    }
    public void TurnOff()
    {
        projector.enabled = false;
        foreach (GameObject g in flares)
        {
            g.SetActive(false);
        }
    }

}
