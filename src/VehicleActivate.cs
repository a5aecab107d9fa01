/*
 * Manages a pair of activate and deactivate buttons for equipment attached to the player's active
 * vehicle. Each click sends its configured FarmVehicleAction through Player and swaps which button
 * is visible. Vehicle, tool and tool-status events all lead into CheckIcons, which shows the pair
 * only if the active vehicle's UI actions include either configured action. It then picks the
 * visible button from the equipment's isActive flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleActivate : MonoBehaviour
{
    public GameObject activate;
    public GameObject deactivate;
    public FarmVehicleAction activateAction;
    public FarmVehicleAction deactivateAction;
    public bool isActive;

    /// <summary>
    /// Clearing listeners before adding keeps repeated enables from registering the same click
    /// twice.
    /// </summary>
    void OnEnable()
    {
        activate.GetComponent<Button>().onClick.RemoveAllListeners();
        activate.GetComponent<Button>().onClick.AddListener(() => Activate());

        deactivate.GetComponent<Button>().onClick.RemoveAllListeners();
        deactivate.GetComponent<Button>().onClick.AddListener(() => Deactivate());

        EventsManager.OnEnterVehicleAction += CheckIcons;
        EventsManager.OnExitVehicleAction += CheckIcons;
        EventsManager.OnConnectToolAction += CheckIcons;
        EventsManager.OnDisconnectToolAction += CheckIcons;
        EventsManager.OnVehicleChange += CheckIcons;
        EventsManager.OnToolStatusChange += UpdateToolStatus;

        CheckIcons();
    }

    void OnDisable()
    {
        EventsManager.OnEnterVehicleAction -= CheckIcons;
        EventsManager.OnExitVehicleAction -= CheckIcons;
        EventsManager.OnConnectToolAction -= CheckIcons;
        EventsManager.OnDisconnectToolAction -= CheckIcons;
        EventsManager.OnVehicleChange -= CheckIcons;
        EventsManager.OnToolStatusChange -= UpdateToolStatus;
    }

    /// <summary>
    /// The buttons are swapped immediately; a later tool-status event makes CheckIcons set them
    /// again from the equipment state.
    /// </summary>
    public void Activate()
    {
        Player.GetInstance().SendChildAction(activateAction);
        activate.SetActive(false);
        deactivate.SetActive(true);
    }

    public void Deactivate()
    {
        Player.GetInstance().SendChildAction(deactivateAction);
        activate.SetActive(true);
        deactivate.SetActive(false);
    }

    void UpdateToolStatus(FarmEquipment equipment)
    {
        CheckIcons();
    }

    void CheckIcons(FarmVehicle t, Vehicle v)
    {
        CheckIcons();
    }

    void CheckIcons(FarmVehicle v)
    {
        CheckIcons();
    }

    void CheckIcons(Vehicle v)
    {
        CheckIcons();
    }

    /// <summary>
    /// Matching either activateAction or deactivateAction is enough to offer the pair.
    /// </summary>
    void CheckIcons()
    {
        isActive = false;
        if (Player.GetInstance().GetActiveVehicle() != null)
        {
            foreach (FarmVehicleAction action in Player.GetInstance().GetActiveVehicle().GetUIActions())
            {
                if (action == activateAction)
                {
                    isActive = true;
                }
                else if (action == deactivateAction)
                {
                    isActive = true;
                }
            }
        }

        if (isActive)
        {
            Vehicle vehicle = Player.GetInstance().GetActiveVehicle();

            // Each child overwrites the button state, so with several children the last one in
            // connectedChildren decides. With no children, both buttons keep whatever state they
            // had.
            foreach (FarmEquipment equipment in vehicle.connectedChildren)
            {
                if (equipment.isActive)
                {
                    deactivate.SetActive(true);
                    activate.SetActive(false);
                }
                else
                {
                    deactivate.SetActive(false);
                    activate.SetActive(true);
                }
            }
        }
        else
        {
            // Neither action is offered by the vehicle, so both buttons are hidden.
            activate.SetActive(false);
            deactivate.SetActive(false);
        }
    }
}
