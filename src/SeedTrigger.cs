/*
 * Fills a vehicle with seed-type products while it stays in the trigger. Entering shows an unload
 * button when the base class's ShowUnload finds anything. Otherwise it picks the first entry of
 * products the vehicle can pick up and starts Load, which moves one unit per frame. Exiting by the
 * same vehicle, or any equipment, stops Load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class SeedTrigger : BuildingTrigger 
{
	public FarmProduct[] products; 

	private FarmProduct _currentProduct;
	private Vehicle _currentVehicle;

	// Use this for initialization
	void Start () 
	{
	
	}

	public override void TriggerEnter (Vehicle currentVehicle)
	{
		_currentVehicle = currentVehicle;
		_currentProduct = null;

		var unloadProducts=ShowUnload();

		if(unloadProducts!=null)
		{
			EventsManager.GetInstance().ShowBuildingUnloadButton(building,unloadProducts);
		}
		else
		{
			// The first pickable product is chosen. With none, _currentProduct remains null and
			// Load is not started.
			foreach(FarmProduct product in products)
			if(_currentVehicle.CanPickup(product))
			{
				_currentProduct = product;
				break;
			}
		
		if (_currentProduct != null)
		{
			StartCoroutine ("Load");
		}

		}
	}
	
	public override void TriggerExit (Vehicle currentVehicle)
	{
		if (currentVehicle == _currentVehicle) {
			StopCoroutine ("Load");
		}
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
			yield return new WaitForEndOfFrame ();
			// The amount is decremented on the product object itself. The coroutine ends once it
			// reaches zero or the vehicle is full.
			if (_currentProduct.amount > 0 && _currentVehicle.GetCurrentCapacity () > 0) {
				_currentVehicle.AddCargo (_currentProduct, 1);
				_currentProduct.amount--;
			} else {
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
