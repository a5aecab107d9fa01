/*
 * Garage marker trigger. When the player enters on foot, it zeroes the four virtual input axes,
 * triggers the ResetVehicles tutorial and opens the garage; leaving does nothing.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class GarageMarkActivator : MonoBehaviour
{

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {

            // Only a player without an active vehicle opens the garage.
            if (Player.GetInstance().GetActiveVehicle() == null)
            {

                // Each axis is reset only if registered, so a missing axis is skipped.
                if (CrossPlatformInputManager.VirtualAxisReference("Vertical") != null)
                {
                    CrossPlatformInputManager.VirtualAxisReference("Vertical").Update(0.0f);
                }
                if (CrossPlatformInputManager.VirtualAxisReference("Horizontal") != null)
                {
                    CrossPlatformInputManager.VirtualAxisReference("Horizontal").Update(0.0f);
                }
                if (CrossPlatformInputManager.VirtualAxisReference("Mouse X") != null)
                {
                    CrossPlatformInputManager.VirtualAxisReference("Mouse X").Update(0.0f);
                }
                if (CrossPlatformInputManager.VirtualAxisReference("Mouse Y") != null)
                {
                    CrossPlatformInputManager.VirtualAxisReference("Mouse Y").Update(0.0f);
                }

                TutorialManager.GetInstance().TriggerTutorial("ResetVehicles");
                EventsManager.GetInstance().ShowGarage();
            }
        }

    }


    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {

        }
    }
}
