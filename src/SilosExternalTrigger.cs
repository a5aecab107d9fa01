/*
 * Unloads and sells cargo from a vehicle at the silo. On entry it picks the first product in
 * productsPut that the player's active vehicle carries, then starts Unload. Every 0.1 seconds,
 * Unload removes a batch of that product from the vehicle and sells it through
 * MgNetworkPlayer.CallCmdSellCrops. The price comes from sellPoint when one is assigned, otherwise
 * from the product's own sellCoinPrice. Leaving the trigger stops the coroutine and the put
 * effect. Vehicle state is saved to the current slot at throttled intervals, and save errors are
 * reported to ErrorEventsManager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class SilosExternalTrigger : BuildingTrigger {

	Vehicle _currentVehicle;
	CargoProduct _currentProduct;
	/// <summary>
	/// Counts sale ticks between saves. It is kept on the instance, so the count carries over from
	/// one unload to the next.
	/// </summary>
	int saveTick;
	public FarmVehicleAction putAction;
	public FarmSellPoint sellPoint;
	public float loadTime = 2f;

	void Start () {
	
	}
	
	public override void TriggerEnter (Vehicle currentVehicle)
	{
		
		_currentVehicle = currentVehicle;
		_currentProduct = new CargoProduct ();
		// Marks the product as not found so that Unload is started only when the loop below finds
		// cargo.
		_currentProduct.isNull = true;
		//find product
		foreach (FarmProduct p in productsPut) {
			if(Player.GetInstance()!=null && Player.GetInstance().GetActiveVehicle()!=null){
				if (Player.GetInstance ().GetActiveVehicle ().HasCargo (p.path, true)) {
					_currentProduct = _currentVehicle.GetCargo (p.path);
					break;
				}
			}
		}
		if (!_currentProduct.isNull) {
			// Started by name so that the TriggerExit overloads can stop it with
			// StopCoroutine("Unload").
			StartCoroutine ("Unload");
		}
			
	}

	public override void TriggerExit (Vehicle currentVehicle)
	{
		// Only the vehicle that started the unload can stop it; other vehicles leaving the trigger
		// are ignored.
		if (_currentVehicle == currentVehicle) {
			StopCoroutine ("Unload");	
			_currentVehicle.StopEffect (putAction);
		}
	}

	public override void TriggerExit (FarmEquipment equipment)
	{
		// Equipment exit stops the unload without checking which vehicle started it, then saves
		// the vehicles. IO failures are reported separately from other failures.
		StopCoroutine ("Unload");
		equipment.StopEffect (putAction);
		try{
			VehiclesManager.GetInstance ().Save (GameController.getInstance ().currentSlot);
		} catch(System.IO.IOException IOEx){
			ErrorEventsManager.GetInstance ().GameException ("Vehicle manager IO save error", IOEx.Message + " in SilosExternalTrigger.TriggerExit", IOEx.StackTrace);
		} catch(System.Exception Ex){
			ErrorEventsManager.GetInstance ().GameException ("Vehicle manager general save error", Ex.Message + " in SilosExternalTrigger.TriggerExit", Ex.StackTrace);
		}
	}

	IEnumerator Unload ()
	{
		
		// An empty product ends the coroutine before the put effect is started.
		if (_currentProduct.amount == 0) {
			yield break;
		}
		bool hasStarted = false;
		int tickCargo = 10;
		if (putAction && !hasStarted) {
			_currentVehicle.StartEffect (putAction);
		}
		hasStarted = true;
		while (true) {
			yield return new WaitForSeconds(0.1f);
			// Reset every tick; if no carried product is found below, the else branch saves and
			// ends the unload.
			_currentProduct.isNull = true;
			loadTime = Time.deltaTime;

			// The batch scales with frame time. For example, a deltaTime of 0.02 gives ceil(600 *
			// 0.02) = 12 units.
			tickCargo = Mathf.CeilToInt (600f * loadTime);
			foreach (FarmProduct product in productsPut) {
				if(Player.GetInstance()!=null && Player.GetInstance().GetActiveVehicle()!=null){
					if (Player.GetInstance ().GetActiveVehicle ().HasCargo (product.path, true)) {
						_currentProduct = _currentVehicle.GetCargo (product.path);
						_currentProduct.isNull = false;
						break;
					}
				}
			}
			if (!_currentProduct.isNull && _currentProduct.amount > 0) {
				// The batch is capped at what is left. With 5 units left and a batch of 12, only 5
				// are removed.
				if (_currentProduct.amount < tickCargo) {
					tickCargo = _currentProduct.amount;
				}
				int removedAmount = _currentVehicle.RemoveCargo (_currentProduct.farmProductPath, tickCargo);
				// If nothing actually came off the vehicle, the effect is stopped and the
				// coroutine ends.
				if(removedAmount == 0){
					if (putAction) {
						_currentVehicle.StopEffect (putAction);
						Rate.getInstance().checkRate(0);
					}
					yield break;
				}
				if(sellPoint!=null){
					FarmSellPoint.FarmSellPointProduct sellProduct = sellPoint.GetSellProduct(_currentProduct.farmProduct);
					int price = sellProduct.GetSellPrice();
					// Prices are per 1000 units. A price of 50 with a batch of 12 gives 600 / 1000
					// = 0.6, which rounds to 1 coin.
					MgNetworkPlayer.GetInstance ().CallCmdSellCrops(Mathf.RoundToInt (price * tickCargo / 1000f));
					// saveTick climbs from 0 to 12, so a save happens on every 13th sale tick.
					if(saveTick < 12){
						saveTick++;
					}else{
						saveTick = 0;
						try{
							VehiclesManager.GetInstance ().Save (GameController.getInstance ().currentSlot);
						} catch(System.IO.IOException IOEx){
							ErrorEventsManager.GetInstance ().GameException ("Vehicle manager IO save error", IOEx.Message + " in SilosExternalTrigger.Unload", IOEx.StackTrace);
						} catch(System.Exception Ex){
							ErrorEventsManager.GetInstance ().GameException ("Vehicle manager general save error", Ex.Message + " in SilosExternalTrigger.Unload", Ex.StackTrace);
						}
					}
				}else{ // No sell point, use default sell price
					MgNetworkPlayer.GetInstance ().CallCmdSellCrops(Mathf.RoundToInt (_currentProduct.farmProduct.sellCoinPrice * tickCargo / 1000f));
					// Without a sell point, the save happens on every 16th sale tick.
					if(saveTick < 15){
						saveTick++;
					}else{
						saveTick = 0;
						try{
							VehiclesManager.GetInstance ().Save (GameController.getInstance ().currentSlot);
						} catch(System.IO.IOException IOEx){
							ErrorEventsManager.GetInstance ().GameException ("Vehicle manager IO save error", IOEx.Message + " in SilosExternalTrigger.Unload while selling", IOEx.StackTrace);
						} catch(System.Exception Ex){
							ErrorEventsManager.GetInstance ().GameException ("Vehicle manager general save error", Ex.Message + " in SilosExternalTrigger.Unload while selling", Ex.StackTrace);
						}
					}
				}

			} else {
				// When the cargo runs out, the vehicles are saved once, the effect stops and a
				// rate check with 0 is sent.
				if (hasStarted) {
					VehiclesManager.GetInstance ().Save (GameController.getInstance ().currentSlot);
					if (putAction) {
						_currentVehicle.StopEffect (putAction);
						Rate.getInstance().checkRate(0);
					}
				}
				yield break;
			}
		}
	}
}
