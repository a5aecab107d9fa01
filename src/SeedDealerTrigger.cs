/*
 * Shows the seed dealer's building panel when a vehicle drives into the trigger. Before the panel
 * opens, both virtual input axes, Vertical and Horizontal, are reset to zero if they are
 * registered, so steering and throttle read zero. The panel opens as non-generic for the local
 * network player, and exit is ignored.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.Networking;

public class SeedDealerTrigger : BuildingTrigger 
{
	private Vehicle _currentVehicle;
	
	public override void TriggerEnter (Vehicle currentVehicle)
	{
		_currentVehicle = currentVehicle;
		if (CrossPlatformInputManager.VirtualAxisReference ("Vertical") != null) {
			CrossPlatformInputManager.VirtualAxisReference ("Vertical").Update (0f);
		}
		if (CrossPlatformInputManager.VirtualAxisReference ("Horizontal") != null) {
			CrossPlatformInputManager.VirtualAxisReference ("Horizontal").Update (0f);
		}
		EventsManager.GetInstance().ShowBuildingButton(building, false, Player.GetInstance().networkPlayer);
	}
	
	public override void TriggerExit (Vehicle currentVehicle)
	{
	}


	private void UNetVersion()
	{
	}

	public override bool OnSerialize (NetworkWriter writer, bool forceAll)
	{
		bool wroteSyncVars = false;
		bool result = base.OnSerialize (writer, forceAll);
		return wroteSyncVars | result;
	}
	
	public override void OnDeserialize (NetworkReader reader, bool initialState)
	{
		base.OnDeserialize (reader, initialState);
	}
}
