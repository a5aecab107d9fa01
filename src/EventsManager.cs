/*
 * Central event hub: other code calls an instance method, which raises the matching static event
 * when at least one handler is attached. Some raises carry an extra gate. Day-night, field-change,
 * tool, assistant AI, vehicle-state and amount events fire only when a local Player instance
 * exists. RefreshResources, GameStarted and GameEnded fire only while a network server is active.
 * GetInstance lazily finds the GameObject named "EventsManager" and caches its component. Start
 * runs a loop that calls RefreshResources every five seconds while the object stays active.
 */
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking;

public class EventsManager : MonoBehaviour {

    /// <summary>
    /// Null until the first successful GetInstance. Unity's overloaded == treats a destroyed
    /// component as null, so a destroyed manager triggers a fresh lookup.
    /// </summary>
    private static EventsManager _instance = null;

    /// <summary>
    /// Because these events are static, a handler added through any reference reaches every raise
    /// and stays attached until removed with -=.
    /// </summary>
    public static event PlayerLoaded OnPlayerLoaded;

    public static event NetworkPlayerSpawned OnNetworkPlayerSpawned;

    public static event NightStart OnNightStart;

    public static event DayStart OnDayStart;

    public static event NightStartForLights OnNightStartForLights;

    public static event DayStartForLights OnDayStartForLights;

    public static event NotificationCountChange OnNotificationCountChange;

    public static event ShowNotificationPopupAction OnShowNotificationPopupAction;
    
    public static event ShowNewspaperAction OnShowNewspaperPopup;

    public static event ShowGarageAction OnShowGaragePopup;

    public static event VehicleEnterField OnVehicleEnterField;

    public static event VehicleExitField OnVehicleExitField;

    public static event ShowVehicleAction OnShowVehicleAction;

    public static event HideVehicleAction OnHideVehicleAction;

    public static event VehicleCapacityChange OnVehicleCapacityChange;

    public static event VehicleFuelChange OnVehicleFuelChange;

    public static event VehicleChange OnVehicleChange;

    public static event ToolStatusChange OnToolStatusChange;

    public static event EnterVehicleAction OnEnterVehicleAction;

    /// <summary>
    /// Both other-player events reuse the EnterVehicleAction signature, taking one Vehicle, and are
    /// raised without a Player check.
    /// </summary>
    public static event EnterVehicleAction OnOtherPlayerEnteredVehicle;

    public static event EnterVehicleAction OnOtherPlayerExitVehicle;

    public static event ExitVehicleAction OnExitVehicleAction;

    public static event SellVehicleAction OnSellVehicleAction;

    public static event ConnectToolAction OnConnectToolAction;

    public static event DisconnectToolAction OnDisconnectToolAction;

    public static event EnableAssistantAiAction OnEnableAssistantAiAction;

    public static event DisableAssistantAiAction OnDisableAssistantAiAction;

    public static event AssistantAiSetAction OnAssistantAiSet;

    public static event SaveGameStartAction OnSaveGameStartAction;

    public static event SaveGameFinishAction OnSaveGameFinishAction;

    public static event FieldChangeAction OnFieldChangeAction;

    public static event ShowFieldPopupAction OnShowFieldPopupAction;

    public static event HideFieldPopupAction OnHideFieldPopupAction;

    public static event ShowBuildingLoadPopupAction OnShowBuildingLoadPopupAction;

    public static event ShowBuildingPopupAction OnShowBuildingPopupAction;

    public static event HideBuildingPopupAction OnHideBuildingPopupAction;

    public static event ShowBuildingButtonAction OnShowBuildingButtonAction;

    public static event HideBuildingButtonAction OnHideBuildingButtonAction;

    public static event ShowBuildingUnloadAction OnShowBuildingUnloadAction;

    public static event HideBuildingUnloadAction OnHideBuildingUnloadAction;

    public static event BuildingCapacityChange OnBuildingCapacityChange;

    public static event BuildingCapacityFullAction OnBuildingCapacityFullAction;

    /// <summary>
    /// OnRefreshResources is typed AmountChangeAction and OnAmountChange is typed
    /// RefreshResourcesAction. Both delegates take no arguments, so their handlers look the same.
    /// OnRefreshResources is the one driven by the five-second loop.
    /// </summary>
    public static event AmountChangeAction OnRefreshResources;

    public static event GameStartedAction OnGameStarted;
    
    public static event GameEndedAction OnGameEnded;
    
    public static event RefreshResourcesAction OnAmountChange;

    /// <summary>
    /// The loop starts only once Start runs, and Unity stops it when this object is deactivated or
    /// destroyed.
    /// </summary>
    private void Start() {
        StartCoroutine(RefreshCoroutine());
    }

    private IEnumerator RefreshCoroutine() {
        // The first refresh comes five seconds after Start, not immediately. WaitForSeconds uses
        // scaled time, so a time scale of 0 pauses the loop.
        while (true) {
            yield return new WaitForSeconds(5);
            RefreshResources();

        }
    }

    /// <summary>
    /// GameObject.Find searches only active objects by exact name. When none matches, the method
    /// returns null, and callers that chain on the result throw.
    /// </summary>
    public static EventsManager GetInstance() {
        if (_instance == null) {
            GameObject go = GameObject.Find("EventsManager");
            if (go != null) {
                _instance = go.GetComponent<EventsManager>();
            }
        }
        return _instance;
    }

    /// <summary>
    /// The null test only skips the call when no handler is attached; without it, invoking an empty
    /// event would throw NullReferenceException.
    /// </summary>
    public void PlayerLoad(Player player) {
        if (OnPlayerLoaded != null) {
            OnPlayerLoaded(player);
        }
    }
    
    public void NetworkPlayerStarted(MgNetworkPlayer player) {
        if (OnNetworkPlayerSpawned != null) {
            OnNetworkPlayerSpawned(player);
        }
    }

    /// <summary>
    /// Day, night and the separate lighting events are dropped silently while no local Player
    /// exists, so a listener misses any transition that happens before the player loads.
    /// </summary>
    public void StartDay() {
        if (OnDayStart != null && Player.GetInstance() != null) {
            OnDayStart();
        }
    }

    public void StartNight() {
        if (OnNightStart != null && Player.GetInstance() != null) {
            OnNightStart();
        }
    }

    public void StartDayForLights() {
        if (OnDayStartForLights != null && Player.GetInstance() != null) {
            OnDayStartForLights();
        }
    }

    public void StartNightForLights() {
        if (OnNightStartForLights != null && Player.GetInstance() != null) {
            OnNightStartForLights();
        }
    }

    /// <summary>
    /// Notification count, notification popup, newspaper and garage events have no Player gate.
    /// </summary>
    public void UpdateNotificationCount() {
        if (OnNotificationCountChange != null) {
            OnNotificationCountChange();
        }
    }

    public void ShowNotificationPopup() {
        if (OnShowNotificationPopupAction != null) {
            OnShowNotificationPopupAction();
        }
    }
    
    public void ShowNewspaper() {
        if (OnShowNewspaperPopup != null) {
            OnShowNewspaperPopup();
        }
    }

    public void ShowGarage() {
        if (OnShowGaragePopup != null) {
            OnShowGaragePopup();
        }
    }

    /// <summary>
    /// Also ungated, like every building event below.
    /// </summary>
    public void BuildingCapacityFull(FarmBuilding building) {
        if (OnBuildingCapacityFullAction != null) {
            OnBuildingCapacityFullAction(building);
        }
    }

    /// <summary>
    /// The same products list object is handed to every handler, so a change made by one handler is
    /// seen by the others and by the caller.
    /// </summary>
    public void ShowBuildingLoadPopup(FarmBuilding building, System.Collections.Generic.List<FarmProduct> products, bool isGetPanelGeneric) {
        if (OnShowBuildingLoadPopupAction != null) {
            OnShowBuildingLoadPopupAction(building, products, isGetPanelGeneric);
        }
    }

    /// <summary>
    /// Field changes require a local Player; the field popup show and hide below do not.
    /// </summary>
    public void FieldChange(FarmField field) {
        if (OnFieldChangeAction != null && Player.GetInstance() != null) {
            OnFieldChangeAction(field);
        }
    }

    /// <summary>
    /// Popup and button events carry the MgNetworkPlayer they concern, so a handler can tell
    /// whether the event is meant for it.
    /// </summary>
    public void ShowFieldPopup(FarmField field, MgNetworkPlayer player) {
        if (OnShowFieldPopupAction != null) {
            OnShowFieldPopupAction(field, player);
        }
    }

    public void HideFieldPopup(MgNetworkPlayer player) {
        if (OnHideFieldPopupAction != null) {
            OnHideFieldPopupAction(player);
        }
    }

    public void BuildingCapacityChanged(FarmBuilding building) {
        if (OnBuildingCapacityChange != null) {
            OnBuildingCapacityChange(building);
        }
    }

    public void ShowBuildingPopup(FarmBuilding building, MgNetworkPlayer player) {
        if (OnShowBuildingPopupAction != null) {
            OnShowBuildingPopupAction(building, player);
        }
    }

    public void HideBuildingPopup(MgNetworkPlayer player) {
        if (OnHideBuildingPopupAction != null) {
            OnHideBuildingPopupAction(player);
        }
    }

    /// <summary>
    /// BuildingActivator calls this on trigger entry with isGeneric false. HideBuildingButton is
    /// the matching call on exit.
    /// </summary>
    public void ShowBuildingButton(FarmBuilding building, bool isGeneric, MgNetworkPlayer player) {
        if (OnShowBuildingButtonAction != null) {
            OnShowBuildingButtonAction(building, isGeneric, player);
        }
    }

    public void HideBuildingButton(FarmBuilding building, MgNetworkPlayer player) {
        if (OnHideBuildingButtonAction != null) {
            OnHideBuildingButtonAction(building, player);
        }
    }

    /// <summary>
    /// Raises OnShowBuildingUnloadAction with the building and its products, with no Player gate.
    /// </summary>
    public void ShowBuildingUnloadButton(FarmBuilding building, System.Collections.Generic.List<FarmProduct> products) {
        if (OnShowBuildingUnloadAction != null) {
            OnShowBuildingUnloadAction(building, products);
        }
    }

    public void HideBuildingUnloadButton(FarmBuilding building) {
        if (OnHideBuildingUnloadAction != null) {
            OnHideBuildingUnloadAction(building);
        }
    }

    /// <summary>
    /// Every tool, AI and vehicle-state event from here through ExitField needs a local Player and
    /// is skipped without one.
    /// </summary>
    public void ToolStatusChanged(FarmEquipment tool) {
        if (OnToolStatusChange != null && Player.GetInstance() != null) {
            OnToolStatusChange(tool);
        }
    }
    
    public void ConnectTool(FarmVehicle tool, Vehicle vehicle) {
        if (OnConnectToolAction != null && Player.GetInstance() != null) {
            OnConnectToolAction(tool, vehicle);
        }
    }
    
    public void DisconnectTool(FarmVehicle tool) {
        if (OnDisconnectToolAction != null && Player.GetInstance() != null) {
            OnDisconnectToolAction(tool);
        }
    }
    
    public void EnableAi() {
        if (OnEnableAssistantAiAction != null && Player.GetInstance() != null) {
            OnEnableAssistantAiAction();
        }
    }
    
    public void DisableAi() {
        if (OnDisableAssistantAiAction != null && Player.GetInstance() != null) {
            OnDisableAssistantAiAction();
        }
    }
    
    public void SetAi(bool active) {
        if (OnAssistantAiSet != null && Player.GetInstance() != null) {
            OnAssistantAiSet(active);
        }
    }

    public void VehicleCapacityChanged(FarmEquipment vehicle) {
        if (OnVehicleCapacityChange != null && Player.GetInstance() != null) {
            OnVehicleCapacityChange(vehicle);
        }
    }

    public void VehicleFuelChanged() {
        if (OnVehicleFuelChange != null && Player.GetInstance() != null) {
            OnVehicleFuelChange();
        }
    }

    public void VehicleChanged() {
        if (OnVehicleChange != null && Player.GetInstance() != null) {
            OnVehicleChange();
        }
    }

    public void EnterField(Vehicle vehicle) {
        if (OnVehicleEnterField != null && Player.GetInstance() != null) {
            OnVehicleEnterField(vehicle);
        }
    }

    public void ExitField(Vehicle vehicle) {
        if (OnVehicleExitField != null && Player.GetInstance() != null) {
            OnVehicleExitField(vehicle);
        }
    }

    /// <summary>
    /// Entering, leaving and selling a vehicle, the other-player variants and the vehicle buttons
    /// below have no Player gate.
    /// </summary>
    public void EnterVehicle(Vehicle vehicle) {
        if (OnEnterVehicleAction != null) {
            OnEnterVehicleAction(vehicle);
        }
    }

    public void ExitVehicle(Vehicle vehicle) {
        if (OnExitVehicleAction != null) {
            OnExitVehicleAction(vehicle);
        }
    }
    
    public void SellVehicle(FarmVehicle vehicle) {
        if (OnSellVehicleAction != null) {
            OnSellVehicleAction(vehicle);
        }
    }

    public void OtherPlayerEnterVehicle(Vehicle vehicle) {
        if (OnOtherPlayerEnteredVehicle != null) {
            OnOtherPlayerEnteredVehicle(vehicle);
        }
    }

    public void OtherPlayerExitVehicle(Vehicle vehicle) {
        if (OnOtherPlayerExitVehicle != null) {
            OnOtherPlayerExitVehicle(vehicle);
        }
    }

    /// <summary>
    /// The VehicleAction value tells the handler which button is meant. Hiding passes only the
    /// action and player, so a handler has to locate the button from those two.
    /// </summary>
    public void ShowVehicleButton(Vehicle vehicle, VehicleAction action, MgNetworkPlayer player) {
        if (OnShowVehicleAction != null) {
            OnShowVehicleAction(vehicle, action, player);
        }
    }

    public void HideVehicleButton(VehicleAction action, MgNetworkPlayer player) {
        if (OnHideVehicleAction != null) {
            OnHideVehicleAction(action, player);
        }
    }

    /// <summary>
    /// Fires only while NetworkServer.active is true, which means on a server or host. On a pure
    /// client the five-second loop still runs but raises nothing.
    /// </summary>
    public void RefreshResources() {
        if (OnRefreshResources != null && NetworkServer.active) {
            OnRefreshResources();
        }
    }

    /// <summary>
    /// Game start and end follow the same server-only rule as RefreshResources.
    /// </summary>
    public void GameStarted() {
        if (OnGameStarted != null && NetworkServer.active) {
            OnGameStarted();
        }
    }
    
    public void GameEnded() {
        if (OnGameEnded != null && NetworkServer.active) {
            OnGameEnded();
        }
    }
    
    /// <summary>
    /// Raises OnAmountChange, gated on the local Player rather than on the server.
    /// </summary>
    public void AmountChanged() {
        if (OnAmountChange != null && Player.GetInstance() != null) {
            OnAmountChange();
        }
    }

    /// <summary>
    /// Save start and finish take no arguments and have no gate.
    /// </summary>
    public void SaveGameStarted() {
        if (OnSaveGameStartAction != null) {
            OnSaveGameStartAction();
        }
    }

    public void SaveGameFinished() {
        if (OnSaveGameFinishAction != null) {
            OnSaveGameFinishAction();
        }
    }

    /// <summary>
    /// Action kind sent with ShowVehicleButton and HideVehicleButton.
    /// </summary>
    public enum VehicleAction {
        Enter,
        Exit,
        Attach,
        Detach,
        Raise,
        GoDown,
        Show,
        Hide,
        Change,
        CameraChange,
        Activate,
        Disactivate,
        StartAI
    }

    /// <summary>
    /// Signatures for the events above. A handler must match the parameter list exactly, and every
    /// one returns void, so raising an event gives the caller no result.
    /// </summary>
    public delegate void ShowBuildingPopupAction(FarmBuilding building, MgNetworkPlayer player);

    public delegate void HideBuildingPopupAction(MgNetworkPlayer player);

    public delegate void DayStart();

    public delegate void NightStart();

    public delegate void DayStartForLights();

    public delegate void NightStartForLights();

    public delegate void VehicleChange();

    public delegate void PlayerLoaded(Player player);

    public delegate void NetworkPlayerSpawned(MgNetworkPlayer player);

    public delegate void NotificationCountChange();

    public delegate void ShowNotificationPopupAction();
    
    public delegate void ShowNewspaperAction();

    public delegate void ShowGarageAction();

    public delegate void VehicleEnterField(Vehicle vehicle);

    public delegate void VehicleExitField(Vehicle vehicle);

    public delegate void ShowVehicleAction(Vehicle vehicle, VehicleAction currentAction, MgNetworkPlayer player);

    public delegate void HideVehicleAction(VehicleAction currentAction, MgNetworkPlayer player);

    public delegate void BuildingCapacityFullAction(FarmBuilding building);

    public delegate void VehicleCapacityChange(FarmEquipment vehicle);

    public delegate void VehicleFuelChange();

    public delegate void ToolStatusChange(FarmEquipment tool);

    public delegate void EnterVehicleAction(Vehicle vehicle);

    public delegate void ExitVehicleAction(Vehicle vehicle);
    
    public delegate void SellVehicleAction(FarmVehicle vehicle);

    public delegate void ConnectToolAction(FarmVehicle tool, Vehicle vehicle);

    public delegate void DisconnectToolAction(FarmVehicle vehicle);
    
    public delegate void EnableAssistantAiAction();
    
    public delegate void DisableAssistantAiAction();
    
    public delegate void AssistantAiSetAction(bool active);

    public delegate void FieldChangeAction(FarmField field);

    public delegate void ShowFieldPopupAction(FarmField field, MgNetworkPlayer player);

    public delegate void HideFieldPopupAction(MgNetworkPlayer player);

    public delegate void ShowBuildingLoadPopupAction(FarmBuilding building, System.Collections.Generic.List<FarmProduct> products, bool isGetPanelGeneric);

    public delegate void ShowBuildingButtonAction(FarmBuilding building, bool isGeneric, MgNetworkPlayer player);

    public delegate void HideBuildingButtonAction(FarmBuilding building, MgNetworkPlayer player);

    public delegate void ShowBuildingUnloadAction(FarmBuilding building, System.Collections.Generic.List<FarmProduct> products);

    public delegate void HideBuildingUnloadAction(FarmBuilding building);

    public delegate void BuildingCapacityChange(FarmBuilding building);

    public delegate void AmountChangeAction();

    public delegate void RefreshResourcesAction();

    public delegate void GameStartedAction();
    
    public delegate void GameEndedAction();

    public delegate void SaveGameStartAction();

    public delegate void SaveGameFinishAction();

}
