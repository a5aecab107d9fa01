/*
 * Loads cargo from a vehicle into the silo. On entry it picks the first product in products that
 * the vehicle carries, then runs Load once per frame. Each frame moves one unit from the vehicle
 * into that product's amount while the vehicle still holds some and the building has free
 * capacity. Either exit overload stops the loading.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class SilosTrigger : BuildingTrigger {

	public FarmProduct[] products;

	CargoProduct _currentProduct;
	Vehicle _currentVehicle;
	public SilosTrigger(){
	}
	public override void TriggerEnter (Vehicle currentVehicle)
	{
		_currentVehicle = currentVehicle;
		_currentProduct = default(CargoProduct);
		foreach (FarmProduct p in products) {
			if(_currentVehicle.HasCargo(p.path,true)){
				_currentProduct = _currentVehicle.GetCargo(p.path);
				break;
			}
		}
		StartCoroutine ("Load");
	}
	
	public override void TriggerExit (Vehicle currentVehicle)
	{		
		if (_currentVehicle == currentVehicle) {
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
		while(true){
			yield return new WaitForEndOfFrame();
			// Loading ends as soon as the product is used up or the building's available capacity
			// reaches 0.
			if(_currentProduct.amount > 0 && building.GetAvaiableCapacity() > 0){
				// Subtracts what RemoveCargo reports as removed, while the silo's product count
				// always rises by one.
				_currentProduct.amount -= _currentVehicle.RemoveCargo(_currentProduct.farmProductPath,1);
				_currentProduct.farmProduct.amount++;
			}else{
				StopCoroutine("Load");
				break;
			}
		}

	}
}
