using UnityEngine;

// The garage panel: walking into the garage mark opens the dealer; its popups tell that a vehicle was put back
// in the garage, or that the garage is full.
public class GarageReset : MonoBehaviour
{
	public VehicleDealerConfirm confirmPopup;
	public VehicleDealerFull fullPopup;
	public VehicleDealer dealer;

	void OnEnable()
	{
		EventsManager.OnShowGaragePopup += ShowGarage;
	}

	void OnDisable()
	{
		EventsManager.OnShowGaragePopup -= ShowGarage;
	}

	void ShowGarage()
	{
		dealer.gameObject.SetActive(true);
	}
}
