/*
 * Moves cargo from a vehicle into equipment. On entry, if the vehicle carries a product from
 * productsPut and the equipment has capacity, Unload runs every 0.1 seconds. The batch size is
 * fixed at the start. Once the cargo falls below a batch, or the next batch no longer fits, the
 * remainder is moved if it fits, and then the effect stops and the unload ends. In a multiplayer
 * game only the server adds the cargo to the equipment, while removal from the vehicle happens on
 * every side.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class VehicleTrigger : BuildingTrigger {
	public FarmVehicleAction putAction;

	public FarmEquipment equipment;
	FarmProduct _currentProduct;
	Vehicle _currentVehicle;
	public VehicleTrigger(){
	}
	public override void TriggerEnter (Vehicle currentVehicle)
	{
			
		_currentVehicle = currentVehicle;
		_currentProduct =null;
		// okList is only used to check that at least one product matches while the equipment has
		// capacity.
		List<FarmProduct> okList = new List<FarmProduct>();
		foreach (FarmProduct p in productsPut) {
			if (_currentVehicle.HasCargo (p.path,true) && equipment.GetCurrentCapacity() > 0) {
				okList.Add(p);
			} 
		}

		if (okList.Count > 0) {
			foreach (FarmProduct p in productsPut) {
				if (_currentVehicle.HasCargo (p.path,true)) {
					_currentProduct = p;
					break;
				}
			}
			if (_currentProduct != null ) {
				StartCoroutine ("Unload");
			}
		}
	}
	
	public override void TriggerExit (Vehicle currentVehicle)
	{		
		if (_currentVehicle == currentVehicle) {
			StopCoroutine ("Unload");	
		}
		if (_currentVehicle != null && putAction) {
			_currentVehicle.StopEffect(putAction);
		}
	}

	public override void TriggerExit (FarmEquipment equipment)
	{
		if (equipment != null) {
			StopCoroutine ("Unload");
			if (putAction) {
				equipment.StopEffect (putAction);
			}	
		}
	}

	IEnumerator Unload ()
	{
		bool hasStarted = false;

		CargoProduct cargoProduct = _currentVehicle.GetCargo(_currentProduct.path);
		if(!cargoProduct.isNull){
			// A fifth of the starting cargo, with a minimum of 1. For example, 230 units gives 46.
			int removeAmount = Mathf.Max(1, Mathf.FloorToInt(cargoProduct.amount/5f));
			
			if(putAction) {
				int removeAmountInterval = Mathf.FloorToInt(removeAmount * Time.deltaTime);
				// Capacity is compared against units times product weight.
				if(cargoProduct.amount > removeAmountInterval && equipment.GetCurrentCapacity() > (removeAmountInterval * cargoProduct.farmProduct.weight)){
					_currentVehicle.StartEffect(putAction);
				}
			}
			while(true){
				yield return new WaitForSeconds(0.1f);
				float time = Time.deltaTime;
				// A tenth of that per tick, rounded up. For example, 46 gives 5.
				int removeAmountInterval = Mathf.CeilToInt(removeAmount * 0.1f);
				if(cargoProduct.amount >= removeAmountInterval && equipment.GetCurrentCapacity() > (removeAmountInterval * cargoProduct.farmProduct.weight)){
					int removedAmount = _currentVehicle.RemoveCargo(_currentProduct.path,removeAmountInterval);
					if(removedAmount == 0){
						if(putAction){
							_currentVehicle.StopEffect(putAction);
						}
						StopCoroutine("Unload");
						
					}
					if(!GameController.getInstance().muliplayerGame ||  MgNetworkPlayer.GetInstance().isServer){
						equipment.AddCargo(_currentProduct,removedAmount);
					}				
					hasStarted =true;
				}else{
					if(hasStarted){
						// A leftover below the batch size, such as 3 units with a batch of 5, is
						// moved only if the capacity exceeds 3 times the weight.
						if(equipment.GetCurrentCapacity() > cargoProduct.amount *  cargoProduct.farmProduct.weight){
							int tmpAmount = cargoProduct.amount;
							int removedAmount = _currentVehicle.RemoveCargo(_currentProduct.path,tmpAmount);
							if(removedAmount == 0){
								if(putAction){
									_currentVehicle.StopEffect(putAction);
								}
								StopCoroutine("Unload");
								
							}
							if(!GameController.getInstance().muliplayerGame ||  MgNetworkPlayer.GetInstance().isServer){
								equipment.AddCargo(_currentProduct,removedAmount);	
							}
						} 
						if(putAction){
							_currentVehicle.StopEffect(putAction);
						}
					}
					StopCoroutine("Unload");
					break;
				}
			}
		}
	}
}
