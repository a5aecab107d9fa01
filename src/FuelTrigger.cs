/*
 * Refuels a vehicle that this client controls while it is inside the building's trigger.
 * TriggerEnter first checks whether the active vehicle carries something the building accepts, and
 * if so shows the load popup instead. Otherwise, a vehicle moving slower than 8 starts the Load
 * coroutine. Load asks the server, through MgNetworkPlayer, for one unit of fuel per frame, naming
 * the building and product by index. Vehicles are saved when it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class FuelTrigger : BuildingTrigger 
{
	public FarmProduct fuel;

	private int fuelNeeded;
	private Vehicle _currentVehicle;
	

	void Start () 
	{
	
	}

	public override void TriggerEnter (Vehicle currentVehicle)
	{

		// Only the owning client drives refueling; other clients' copies of the vehicle are
		// ignored.
		if (!currentVehicle.GetComponent<NetworkIdentity> ().hasAuthority) {
			return;
		}

		_currentVehicle = currentVehicle;
		fuelNeeded = _currentVehicle.vehicleObject.fuel - _currentVehicle.currentFuel;

		var availableProducts=new List<FarmProduct>();
		foreach(FarmProduct product in productsPut)
		{
			if(Player.GetInstance()!=null && Player.GetInstance().GetActiveVehicle()!=null 
                && Player.GetInstance().GetActiveVehicle().HasCargo(product.path))
			{
				// These checks compare the exact runtime type name, so a subclass of either type
				// matches neither branch.
				if(building.animalCapacity>0 && product.GetType ().Name=="FarmAnimal")
				{
					availableProducts.Add(product);
				}
				else if(building.capacity>0 && product.GetType ().Name=="FarmProduct")
				{
					availableProducts.Add(product);
				}
			}
		}

		if(availableProducts.Count>0)
		{
			EventsManager.GetInstance().ShowBuildingLoadPopup(building,productsGet,true);
		}else if(currentVehicle.transform.GetComponent<EVP.VehicleController>().speed<8)
		{
			StartCoroutine ("Load");
			MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.REFUELING);
		}
	}
	
	public override void TriggerExit (Vehicle veh)
	{
		if(_currentVehicle!=veh)
		{
			return;
		}
		StopCoroutine ("Load");
	}
	
	public override void TriggerExit (FarmEquipment equipment)
	{
		if (equipment != null) {
			StopCoroutine ("Load");
		}
	}
	
	IEnumerator Load ()
	{
		while (true) {

			// Both indices are looked up on each pass, because the server command takes indices
			// rather than objects. A building missing from the network manager's list ends the
			// coroutine, and prodInd stays -1 if the building lists no fuel.
			uint netId = _currentVehicle.GetComponent<NetworkIdentity> ().netId.Value;
			
			int buildingInd = -1;
			int prodInd = -1;
			
			FarmBuilding[] buildings = NetworkManager.singleton.GetComponent<MgNetworkManager>().buildings;
			for (int i = 0; i < buildings.Length; i++)
			{
				if(buildings[i]==building)
				{
					buildingInd = i;
					break;
				}
			}
			
			if(buildingInd == -1)
			{
				yield break;
			}
			
			for (int i = 0; i < building.buildingProducts.Count; i++)
			{
				BuildingProduct buildingProduct = building.buildingProducts[i];
				if(buildingProduct.farmProduct == fuel)
				{
					prodInd= i;
					break;
				}
			}
			
			yield return new WaitForEndOfFrame();
			
			// The loop stops when the building's fuel runs out or the tank reaches the vehicle's
			// fuel capacity.
			if (building.GetProduct (fuel).amount > 0 && _currentVehicle.currentFuel < _currentVehicle.vehicleObject.fuel) {
				MgNetworkPlayer.GetInstance().CallCmdGetFuelFromBuilding(netId,buildingInd,prodInd,1);
				EventsManager.GetInstance().VehicleFuelChanged();
			} else {
				MgNetworkPlayer.GetInstance().CallCmdSaveVehicles();
				StopCoroutine ("Load");
				break;
			}	
		}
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
