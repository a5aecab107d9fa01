/*
 * Offers a refill of the active vehicle's fuel for coins. Entering or switching to a vehicle with
 * no fuel opens the popup through Show, which works out the price. BuyFuel charges that price,
 * fills the tank, restarts the vehicle and saves vehicles, then closes the popup.
 */
using UnityEngine;
using System;

public class UIFuelPopup : MonoBehaviour
{

    private static UIFuelPopup _instance = null;
    public static UIFuelPopup GetInstance ()
    {
        if (_instance == null)
        {
            _instance = GameObject.Find("NoFuel").GetComponent<UIFuelPopup>();
        }
        return _instance;
    }

	public FarmProduct fuel;

	public GameObject content; 

	public UnityEngine.UI.Text price;

	/// <summary>
	/// Set by Show and charged by BuyFuel, so Show has to run first.
	/// </summary>
	private int priceInt;

    void OnEnable ()
	{    
		EventsManager.OnEnterVehicleAction += CheckFuel;
		EventsManager.OnVehicleChange += ChangedVehicleCheckFuel;
	}

	void OnDisable ()
	{
		EventsManager.OnEnterVehicleAction -= CheckFuel;
		EventsManager.OnVehicleChange -= ChangedVehicleCheckFuel;
    }




	void CheckFuel (Vehicle vehicle)
	{
		if (vehicle != null && vehicle.currentFuel <= 0) {
			Show ();
		} 
	}

	void ChangedVehicleCheckFuel ()
	{
		if (Player.GetInstance ().currentVehicle.currentFuel <= 0) {  
			Show ();
		}
	}

	public void Show ()
	{
		Vehicle v = Player.GetInstance ().GetActiveVehicle ();
		if (v != null) {
			int count = v.vehicleObject.fuel;
			// Example: a coinPrice of 2 and a full fuel value of 50 give 2 * 50 * 3 = 300 coins.
			priceInt = fuel.coinPrice * count * (3);
		}
		price.text = priceInt.ToString ();
        	GetComponent<Animator> ().SetBool ("Open", true);
	}

	public void BuyFuel ()
	{

		Vehicle vehicle = Player.GetInstance ().GetActiveVehicle ();

        
		if (vehicle != null) {
			if (MGPaymentSystem.getInstance ().getCoins () > priceInt) {
				// A client sends the coin deduction as a network command, while a running server
				// changes the coins directly.
				if (!UnityEngine.Networking.NetworkServer.active) {
					MgNetworkPlayer.GetInstance ().CallCmdAddCoins (-priceInt);
				} else {
					MGPaymentSystem.getInstance ().addCoins (-priceInt);
				}

				vehicle.CallCmdSetFuel (vehicle.vehicleObject.fuel);
				// Sets fuel on this instance as well as through the command, then raises the
				// fuel-changed event for listeners.
				vehicle.NetworkcurrentFuel = vehicle.vehicleObject.fuel;
				EventsManager.GetInstance ().VehicleFuelChanged ();
				vehicle.StartVehicle (); 
				// A save failure is reported but doesn't undo the purchase or keep the popup open.
				try {
					VehiclesManager.GetInstance ().Save (GameController.getInstance ().currentSlot);
				} catch (System.IO.IOException e) {
					ErrorEventsManager.GetInstance ().GameException ("Vehicle manager IO save error", e.Message + " in UIFuelPopup.BuyFuel", e.StackTrace);
				} catch (System.Exception e) {
					ErrorEventsManager.GetInstance ().GameException ("Vehicle manager general save error", e.Message + " in UIFuelPopup.BuyFuel", e.StackTrace);
				}
			} else {
				MGPaymentSystem.getInstance ().SendCoinFailed ();
			}
		}

		Hide ();
	}

	public void Hide ()
	{
		GetComponent<Animator> ().SetBool ("Open", false);
	}
}
