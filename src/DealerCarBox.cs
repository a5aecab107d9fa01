using UnityEngine;

// One vehicle in the dealer's list: its Buy and Sell buttons open the dealer's confirm popups.
public class DealerCarBox : MonoBehaviour
{
	public VehicleDealer dealer;
	public FarmVehicle vehicle;

	public void Buy ()
	{
		if (VehiclesManager.GetInstance ().HasGarageSpace ()) {
			dealer.buyConfirm.Show (this, vehicle);
		} else {
			dealer.fullPopup.Show ();
		}
	}

	public void Sell ()
	{
		dealer.sellConfirm.Show (this, vehicle);
	}
}
