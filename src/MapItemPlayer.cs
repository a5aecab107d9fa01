/*
 * Shows the local player on the map. Expanding the entry also centres the map on the player, and
 * the reset button moves the player to a fixed spot.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapItemPlayer : MapItem
{

    public Button resetButton;
    
    private void OnEnable()
    {
        if (resetButton != null)
        {
            // Clearing the listeners first keeps repeated enables from stacking reset handlers.
            resetButton.onClick.RemoveAllListeners();
            resetButton.onClick.AddListener(() => ResetPlayer());
        }
    }

    public override void StateChanged()
    {
        base.StateChanged();
        
        UIMap.ShowPlayerPosition();
    }

    private void ResetPlayer()
    {
        if (Player.GetInstance().inVehicle)
        {
            // The vehicle is captured before ExitVehicle so that it can still be passed to the
            // event afterwards.
            Vehicle vehicle = Player.GetInstance().currentVehicle;

            Player.GetInstance().ExitVehicle();
            EventsManager.GetInstance().HideVehicleButton(EventsManager.VehicleAction.Exit, Player.GetInstance().networkPlayer);
            EventsManager.GetInstance().ExitVehicle(vehicle);
        }
        
        Player.GetInstance().GetComponent<Transform>().position = new Vector3(-535.02f, 1671.95f, -1008.26f);
    }
}
