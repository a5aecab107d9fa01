/*
 * Drives a single toggle button for AI control of the player's active vehicle, with two child
 * icons that show whether AI is running. OnEnable wires the click to ChangeAIStatus and subscribes
 * to vehicle, tool, field and assistant events. Every handler ends in the parameterless
 * CheckIcons, which reads the active vehicle and passes its isAIController flag to
 * CheckIcons(bool), where isOn, isActive, the icons and the button's visibility are set.
 * UIVehicleDeattach reads isOn before detaching a tool.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVehicleAI : MonoBehaviour
{
    public GameObject button;
    public GameObject activate;
    public GameObject deactivate;
    public bool isActive;
    public bool isOn;

    /// <summary>
    /// Listeners are cleared before adding so that re-enabling the object does not stack duplicate
    /// click handlers. The final CheckIcons syncs the icons with the current vehicle at once
    /// instead of waiting for an event.
    /// </summary>
    void OnEnable()
    {
        button.GetComponent<Button>().onClick.RemoveAllListeners();
        button.GetComponent<Button>().onClick.AddListener(() => ChangeAIStatus());
        EventsManager.OnEnterVehicleAction += CheckIcons;
        EventsManager.OnExitVehicleAction += CheckIcons;
        EventsManager.OnVehicleChange += CheckIcons;
        EventsManager.OnConnectToolAction += CheckIcons;
        EventsManager.OnDisconnectToolAction += CheckIcons;
        EventsManager.OnVehicleEnterField += EnterField;
        EventsManager.OnVehicleExitField += ExitField;
        EventsManager.OnToolStatusChange += UpdateToolStatus;
        EventsManager.OnAssistantAiSet += CheckIcons;

        CheckIcons();
    }

    /// <summary>
    /// Removes exactly the handlers added in OnEnable, so a disabled object receives no further
    /// events.
    /// </summary>
    void OnDisable()
    {
        EventsManager.OnEnterVehicleAction -= CheckIcons;
        EventsManager.OnExitVehicleAction -= CheckIcons;
        EventsManager.OnVehicleChange -= CheckIcons;
        EventsManager.OnConnectToolAction -= CheckIcons;
        EventsManager.OnDisconnectToolAction -= CheckIcons;
        EventsManager.OnVehicleEnterField -= EnterField;
        EventsManager.OnVehicleExitField -= ExitField;
        EventsManager.OnToolStatusChange -= UpdateToolStatus;
        EventsManager.OnAssistantAiSet -= CheckIcons;
    }

    /// <summary>
    /// Refreshes isOn from the vehicle first, then flips it. Turning on changes isOn and the icons
    /// only when the coin count is above 20, so 21 or more, but StartAI is called in either case.
    /// The next event that reaches CheckIcons overwrites isOn from the vehicle's isAIController.
    /// </summary>
    public void ChangeAIStatus()
    {
        CheckIcons();
        if (isOn)
        {
            isOn = false;
            activate.SetActive(true);
            deactivate.SetActive(false);
            Player.GetInstance().StopAI();
        }
        else
        {
            if (MGPaymentSystem.getInstance().getCoins() > 20)
            {
                isOn = true;
                activate.SetActive(false);
                deactivate.SetActive(true);
            }

            Player.GetInstance().StartAI();
        }
    }

    /// <summary>
    /// Only field events for the vehicle currently held by Player cause a refresh; other vehicles
    /// entering or leaving fields are ignored.
    /// </summary>
    void EnterField(Vehicle vehicle)
    {
        if(vehicle == Player.GetInstance().currentVehicle)
        {
            CheckIcons();
        }
    }

    void ExitField(Vehicle vehicle)
    {
        if(vehicle == Player.GetInstance().currentVehicle)
        {
            CheckIcons();
        }
    }

    void UpdateToolStatus(FarmEquipment equipment)
    {
        CheckIcons();
    }

    /// <summary>
    /// These overloads match the event signatures, discard their arguments and refresh from Player.
    /// </summary>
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
    /// With no active vehicle only isOn is cleared; the icons and the button keep their previous
    /// state.
    /// </summary>
    void CheckIcons()
    {
        Vehicle temp = Player.GetInstance().GetActiveVehicle();
        if(temp != null)
        {
            CheckIcons(temp.isAIController);
        }
        else
        {
            isOn = false;
        }
    }

    /// <summary>
    /// Reached only from CheckIcons() after the active vehicle was checked non-null. The button
    /// stays visible while AI is ready or already running, so a running AI can always be switched
    /// off; it is hidden only when both are false.
    /// </summary>
    void CheckIcons(bool isAiControlled)
    {
        isActive = false;
        isOn = isAiControlled;
        if (Player.GetInstance().GetActiveVehicle().isAIReady())
        {
            isActive = true;
        }
        else
        {
            isActive = false;
        }
        
        if(isOn)
        {
            activate.SetActive(false);
            deactivate.SetActive(true);
        }
        else
        {
            activate.SetActive(true);
            deactivate.SetActive(false);
        }

        if(isActive)
        {
            button.SetActive(true);
        }
        else if(isOn)
        {
            button.SetActive(true);
        }
        else
        {
            button.SetActive(false);
        }
    }
}
