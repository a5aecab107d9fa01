/*
 * Runs one on-screen vehicle action button, chosen by buttonAction. It listens to show and hide
 * events from EventsManager; on a matching show it displays itself or its body object, labels
 * Enter and Attach with the vehicle name and remembers the vehicle. On click, MakeAction makes the
 * matching Player, network or VehiclesManager call. For paired actions (Activate and Disactivate,
 * Raise and GoDown) it hides itself through EventsManager and raises a show event for the opposite
 * action, so the partner button appears. SetVehicle and SetFarmVehicle set the targets MakeAction
 * uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleButton : MonoBehaviour
{
    public EventsManager.VehicleAction buttonAction;
    public FarmVehicleAction vehicleAction;

    private CanvasGroup canvasGroupComponent;
    private Button buttonComponent;
    public Text vehicleLabel;
    /// <summary>
    /// When set, body is what gets shown, hidden and clicked; otherwise this GameObject and its own
    /// Button are used.
    /// </summary>
    public GameObject body;

    /// <summary>
    /// Vehicle passed on in the follow-up show event for paired actions; set by ShowButton or
    /// SetVehicle.
    /// </summary>
    private  Vehicle _currentVehicle;
    /// <summary>
    /// Target of the Show and Hide actions, set only through SetFarmVehicle.
    /// </summary>
    private FarmVehicle _currentFarmVehicle;

    /// <summary>
    /// Click wiring happens once here. Listeners are cleared first so MakeAction is the only
    /// handler.
    /// </summary>
    void Start()
    {
        if (body)
        {
            body.GetComponent<Button>().onClick.RemoveAllListeners();
            body.GetComponent<Button>().onClick.AddListener(() => MakeAction());
        }
        else
        {
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(() => MakeAction());
        }
    }

    void OnEnable()
    {
        EventsManager.OnShowVehicleAction += ShowButton;
        EventsManager.OnHideVehicleAction += HideButton;
    }

    void OnDisable()
    {
        EventsManager.OnShowVehicleAction -= ShowButton;
        EventsManager.OnHideVehicleAction -= HideButton;
    }

    /// <summary>
    /// In a multiplayer game, show events for a non-local player are ignored, so each client shows
    /// buttons only for its own player. Only Enter and Attach set the label; other actions keep the
    /// existing text.
    /// </summary>
    void ShowButton(Vehicle vehicle, EventsManager.VehicleAction action, MgNetworkPlayer player)
    {
        if (GameController.getInstance().muliplayerGame == true
            && player.isLocalPlayer == false)
            return;

        if(buttonAction == action)
        {
            switch (buttonAction)
            {
                case EventsManager.VehicleAction.Enter:
                    vehicleLabel.text = "ENTER " + vehicle.vehicleObject.vehicleName;
                    break;
                case EventsManager.VehicleAction.Attach:
                    vehicleLabel.text = "ATTACH " + vehicle.vehicleObject.vehicleName;
                    break;
                default:
                    break;
            } 

            if (body)
            {
                body.SetActive(true);
            }
            else
            {
                gameObject.SetActive(true);
            }

            _currentVehicle = vehicle;
        }
    }

    /// <summary>
    /// Hides only for the listed actions; a hide event for any other action, such as CameraChange
    /// or Exit, leaves the button as it is. Unlike ShowButton, the player argument is not checked.
    /// </summary>
    void HideButton(EventsManager.VehicleAction action, MgNetworkPlayer player)
    {
        if (buttonAction == action)
        {
            switch (buttonAction)
            {
                case EventsManager.VehicleAction.Attach:
                    if (body)
                    {
                        body.SetActive(false);
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                    break;

                case EventsManager.VehicleAction.Enter:
                case EventsManager.VehicleAction.Raise:
                case EventsManager.VehicleAction.GoDown:
                case EventsManager.VehicleAction.Activate:
                case EventsManager.VehicleAction.Disactivate:
                case EventsManager.VehicleAction.StartAI:
                    if (body)
                    {
                        body.SetActive(false);
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                    break;
            } 
        }
    }

    public void SetVehicle(Vehicle vehicle)
    {
        _currentVehicle = vehicle;
    }

    public void SetFarmVehicle(FarmVehicle vehicle)
    {
        _currentFarmVehicle = vehicle;
    }

    void MakeAction()
    {
        switch(buttonAction)
        {
            case EventsManager.VehicleAction.CameraChange:
                Player.GetInstance().NextCamera();
                break;

            case EventsManager.VehicleAction.Change:
                Player.GetInstance().ChangeTarget();
                break;

            // Entering goes through the network player's command, and the button then hides
            // itself.
            case EventsManager.VehicleAction.Enter:
                MgNetworkPlayer.GetInstance().CallCmdEnterVehicle();
                
                EventsManager.GetInstance().HideVehicleButton(buttonAction, Player.GetInstance().networkPlayer);
                break;

            case EventsManager.VehicleAction.Exit:
                // The vehicle is captured before ExitVehicle so that the exit event can still name
                // the vehicle that was left.
                Vehicle tempVehicle = Player.GetInstance().currentVehicle;

               
                Player.GetInstance().ExitVehicle();
                EventsManager.GetInstance().HideVehicleButton(buttonAction, Player.GetInstance().networkPlayer);
                EventsManager.GetInstance().ExitVehicle(tempVehicle);
                break;

            case EventsManager.VehicleAction.Attach:
                EventsManager.GetInstance().HideVehicleButton(buttonAction, Player.GetInstance().networkPlayer);
                Player.GetInstance().AttachTool();
                // The connect event is raised with null arguments; the CheckIcons handlers in the
                // panels shown ignore their arguments and re-read state from Player.
                EventsManager.GetInstance().ConnectTool(null, null);
                break;

            // Sends the action, hides this button and asks for the Disactivate button for the same
            // vehicle; Disactivate mirrors this back to Activate.
            case EventsManager.VehicleAction.Activate:
                Player.GetInstance().SendChildAction(vehicleAction);
                EventsManager.GetInstance().HideVehicleButton(buttonAction, Player.GetInstance().networkPlayer);
                EventsManager.GetInstance().ShowVehicleButton(_currentVehicle, EventsManager.VehicleAction.Disactivate, Player.GetInstance().networkPlayer);
                break;

            case EventsManager.VehicleAction.Disactivate:
                Player.GetInstance().SendChildAction(vehicleAction);
                EventsManager.GetInstance().HideVehicleButton(buttonAction, Player.GetInstance().networkPlayer);
                EventsManager.GetInstance().ShowVehicleButton(_currentVehicle, EventsManager.VehicleAction.Activate, Player.GetInstance().networkPlayer);
                break;

            // Raise and GoDown swap into each other in the same way as Activate and Disactivate.
            case EventsManager.VehicleAction.Raise:
                Player.GetInstance().RaiseTool();
                EventsManager.GetInstance().HideVehicleButton(buttonAction, Player.GetInstance().networkPlayer);
                EventsManager.GetInstance().ShowVehicleButton(_currentVehicle, EventsManager.VehicleAction.GoDown, Player.GetInstance().networkPlayer);
                break;

            case EventsManager.VehicleAction.GoDown:
                Player.GetInstance().LowerTool();
                EventsManager.GetInstance().HideVehicleButton(buttonAction, Player.GetInstance().networkPlayer);
                EventsManager.GetInstance().ShowVehicleButton(_currentVehicle, EventsManager.VehicleAction.Raise, Player.GetInstance().networkPlayer);
                break;

            // vehicleAction is sent before DeattachTool, the same order UIVehicleDeattach uses,
            // and no hide event is raised here.
            case EventsManager.VehicleAction.Detach:
                Player.GetInstance().SendChildAction(vehicleAction);
                Player.GetInstance().DeattachTool();
                break;

            case EventsManager.VehicleAction.Show:
                VehiclesManager.GetInstance().Show(_currentFarmVehicle);
                break;

            case EventsManager.VehicleAction.Hide:
                VehiclesManager.GetInstance().Hide(_currentFarmVehicle);
                break;

            case EventsManager.VehicleAction.StartAI:
                Player.GetInstance().StartAI();
                break;
        }
    }
}
