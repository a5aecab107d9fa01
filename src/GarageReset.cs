using UnityEngine;

// The garage panel: its popups tell that a vehicle was put back in the garage, or that the garage is full.
public class GarageReset : MonoBehaviour
{
	public VehicleDealerConfirm confirmPopup;
	public VehicleDealerFull fullPopup;
}
