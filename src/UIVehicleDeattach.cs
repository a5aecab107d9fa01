/*
 * Shows a detach button only while the player's active vehicle has at least one connected child.
 * On click it first switches AI off through the linked UIVehicleAI if that is on, then sends the
 * configured action and detaches the tool. Visibility is recomputed on enter, exit, vehicle change
 * and tool connect or disconnect events.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVehicleDeattach : MonoBehaviour
{
    public FarmVehicleAction vehicleAction;
    public GameObject button;
    public UIVehicleAI AIbutton;

    void OnEnable()
    {
        button.GetComponent<Button>().onClick.RemoveAllListeners();
        button.GetComponent<Button>().onClick.AddListener(() => ChangeButtonStatus());

        CheckIcons();

        EventsManager.OnEnterVehicleAction += CheckIcons;
        EventsManager.OnExitVehicleAction += CheckIcons;
        EventsManager.OnVehicleChange += CheckIcons;
        EventsManager.OnConnectToolAction += CheckIcons;
        EventsManager.OnDisconnectToolAction += CheckIcons;
    }

    void OnDisable()
    {
        EventsManager.OnEnterVehicleAction -= CheckIcons;
        EventsManager.OnExitVehicleAction -= CheckIcons;
        EventsManager.OnVehicleChange -= CheckIcons;
        EventsManager.OnConnectToolAction -= CheckIcons;
        EventsManager.OnDisconnectToolAction -= CheckIcons;
    }

    /// <summary>
    /// AI is stopped before detaching: ChangeAIStatus flips isOn from true to false and calls
    /// StopAI. The action is then sent before DeattachTool runs.
    /// </summary>
    void ChangeButtonStatus()
    {
        if(AIbutton != null && AIbutton.isOn)
        {
            AIbutton.ChangeAIStatus();
        }

        if(Player.GetInstance() != null)
        {
            Player.GetInstance().SendChildAction(vehicleAction);
            Player.GetInstance().DeattachTool();
        }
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
    /// Hidden when there is no active vehicle or when its connectedChildren list is empty; one or
    /// more children show it.
    /// </summary>
    void CheckIcons()
    {
        Vehicle vehicle = Player.GetInstance().GetActiveVehicle();
        if(vehicle != null)
        {
            if(vehicle.connectedChildren.Count > 0)
            {
                button.SetActive(true);
            }
            else
            {
                button.SetActive(false);
            }
        }
        else
        {
            button.SetActive(false);
        }
    }
}
