/*
 * Moves cargo between a building and the vehicle that enters its trigger, along with the vehicle's
 * connected equipment, or opens a shop panel. TriggerEnter applies per-equipment CarSettings, then
 * either unloads cargo the building accepts or loads products the building offers. Each of these
 * goes through a popup, a button or an automatic coroutine. Unload and Load send frame-sized
 * transfer commands through MgNetworkPlayer, save vehicles periodically and start or stop the put
 * and get effects. GameController.OnGameEnded is subscribed while a coroutine runs so that the
 * game ending stops it, and TriggerExit unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;

public class GenericTrigger : BuildingTrigger 
{
	public bool isShop;
	/// <summary>
	/// These are defaults; TriggerEnter overwrites all four flags from settings when an entered
	/// equipment matches.
	/// </summary>
	public bool automaticPut=true;
	public bool isShowPutPanel=true;
	public bool isShowGetPanel=true;
	public bool isPanelGeneric=true;

    /// <summary>
    /// This is overwritten with Time.deltaTime on every transfer frame, so the Inspector value only
    /// lasts until the first transfer.
    /// </summary>
    public float loadTime = 2;
	/// <summary>
	/// Load and Unload share this counter; it counts transfer frames so that vehicles are saved to
	/// disk on every 61st frame.
	/// </summary>
	private int saveTick=0;
	

	public FarmVehicleAction putAction;
	public FarmVehicleAction getAction;

	public VehicleEffects buildingEffect;
	public SilosEffects siloEffect;

	public List<CarSettings> settings;
	/// <summary>
	/// Per-equipment overrides of the panel flags and the automatic-put flag.
	/// </summary>
	[Serializable]
	public class CarSettings
	{
		public FarmVehicle[] equipments;
		public bool automaticPut=true;
		public bool isShowPutPanel=true;
		public bool isShowGetPanel=true;
		public bool isPanelGeneric=true;
	}

	private FarmProduct _currentProduct;
	private Vehicle _currentVehicle;

	private void StopCoroutines()
	{
		StopCoroutine("Load");
		StopCoroutine("Unload");
	}

	public override void TriggerEnter (Vehicle currentVehicle)
	{
		_currentVehicle = currentVehicle;
		_currentProduct = null;
		
		// Fix shop for guest
		if( Player.GetInstance ()==null || Player.GetInstance ().GetActiveVehicle ()==null || !currentVehicle.GetComponent<NetworkIdentity> ().hasAuthority ) {
			return;
		}
		
		if(isShop)
		{
			Player.GetInstance().ClearInput();
			EventsManager.GetInstance().ShowBuildingButton(building, isPanelGeneric, Player.GetInstance().networkPlayer);
			return;
		}

		// The towing vehicle is added last, after its connected equipment.
		List<FarmEquipment> vehicleList=new List<FarmEquipment>();
		if(currentVehicle.connectedChildren.Count>0)
		{
			vehicleList=new List<FarmEquipment>(currentVehicle.connectedChildren);
		}
		vehicleList.Add(currentVehicle); 

		foreach(FarmEquipment farmEquipment in vehicleList)
		{
			// The break leaves only the equipment loop of one settings entry. Every match across
			// all entries and all equipment is therefore applied, and the last one wins.
			foreach(CarSettings configSettings in settings)
			{
				foreach(FarmVehicle fv in configSettings.equipments)
				{
					if(fv==farmEquipment.vehicleObject)
					{
						isShowGetPanel=configSettings.isShowGetPanel;
						isShowPutPanel=configSettings.isShowPutPanel;
						isPanelGeneric=configSettings.isPanelGeneric;
						automaticPut=configSettings.automaticPut;
						break;
					}
				}
			}
		}



		var availableProducts=new List<FarmProduct>();
		// Unload candidates are products the building takes that the active vehicle carries.
		// Animals also need free animal capacity and plain products need any capacity, with the
		// type matched by exact name.
		foreach(FarmProduct product in productsPut)
		{

			if( Player.GetInstance ().GetActiveVehicle ().HasCargo (product.path)) 
            {
				if( building && product.GetType ().Name=="FarmAnimal")
				{
					if(building.HasCapacity((FarmAnimal)product))
					{
						availableProducts.Add(product);
					}
				}
                else if(building.capacity>0 && product.GetType().Name == "FarmProduct")
                {
                    availableProducts.Add(product);
                }
			}
		}

		if(availableProducts.Count>0)
		{
			// The put panel shows the load popup with productsGet. Otherwise a button lets the
			// player choose, or the first carried product unloads automatically.
			if(isShowPutPanel) 
			{
				Player.GetInstance().ClearInput();
                
				EventsManager.GetInstance().ShowBuildingLoadPopup(building,productsGet,isPanelGeneric);
			}
			else 
			{
				if(!automaticPut)
				{
					Player.GetInstance().ClearInput();
					EventsManager.GetInstance().ShowBuildingUnloadButton(building,availableProducts);
				}else
				{
					foreach(FarmProduct product in productsPut)
					{
						
						if(_currentVehicle.HasCargo(product.path))
						{
							
							_currentProduct = product;
							break;
						}
					}
					
					if (_currentProduct != null)
					{
						// Each start adds a subscription, and TriggerExit removes one.
						StartCoroutine ("Unload");
                        GameController.OnGameEnded += StopCoroutines;
					}
				}
			}
		}else
		{
			//find current cargo in vehicle
			foreach(FarmProduct product in productsGet)
			if(_currentVehicle.CanPickup(product))
			{

				// A vehicle holds one cargo type. An empty vehicle takes the first product it can
				// pick up, while a loaded one takes only the product of its first cargo entry.
				// Each mismatch sends a notification and the search continues.
				if(_currentVehicle.GetCargoAll().Count==0)
				{
					_currentProduct = product;
					break;
				}else
				{
					if(_currentVehicle.GetCargoAll()[0].farmProduct==product)
					{
						_currentProduct = product;
						break;
					}else
					{
						MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.TWO_TYPES_OF_CARGO);
					}
				}
			}

			if (_currentProduct != null)
			{
				if(isShowGetPanel)
				{
					Player.GetInstance().ClearInput();
					EventsManager.GetInstance().ShowBuildingLoadPopup(building,productsGet,isPanelGeneric);
				}
				else 
				{
					StartCoroutine ("Load");
                    GameController.OnGameEnded += StopCoroutines;
                }
            }
        }
	}
	
	public override void TriggerExit (Vehicle veh)
	{
		// This runs whenever a vehicle was recorded, whichever vehicle is passed, and stops both
		// coroutines and every configured effect.
		if (_currentVehicle != null) {
			StopCoroutine ("Load");
			StopCoroutine ("Unload");
            GameController.OnGameEnded -= StopCoroutines;

            if (putAction) {
				_currentVehicle.StopEffect (putAction);
			}
			if (getAction) {
				_currentVehicle.StopEffect (getAction);
			}
			if (buildingEffect != null) {
				// Building and silo effects are started and stopped with getAction in Load, so
				// they are stopped with it here as well.
				buildingEffect.StopEffect (getAction);
			}
			if (siloEffect != null) {
				siloEffect.StopEffect (getAction);
			}
            
        }
	}
	
	public override void TriggerExit (FarmEquipment equipment)
	{
		// Effects are stopped on the equipment that left rather than on the recorded vehicle.
		if (equipment != null)
        {
			StopCoroutine ("Load");
			StopCoroutine ("Unload");
            GameController.OnGameEnded -= StopCoroutines;

            if (putAction) {
				equipment.StopEffect (putAction);
			}
			if (getAction) {
				equipment.StopEffect (getAction);
			}

			if (buildingEffect != null) {
				buildingEffect.StopEffect (getAction);
			}
			if (siloEffect != null) {
				siloEffect.StopEffect (getAction);
			}
		}
	}
	
	IEnumerator Unload ()
	{
		bool hasStarted = false;
		int ind=-1;
		
		if(_currentVehicle != null)
		{
			
			FarmEquipment fe = _currentVehicle.GetProductOwner(_currentProduct.path);
			if(fe!=null)
			{	
				// There is no break, so ind is the last cargo entry holding the product, or -1 if
				// there is none.
				for (int i = 0; i < fe.cargo.Count; i++) 
				{
					CargoProduct cargoProduct = fe.cargo[i];
					if(cargoProduct.farmProductPath==_currentProduct.path)
					{
						ind=i;
					}
				}
			

				BuildingProduct buildingProduct = building.GetProduct(_currentProduct);

				if(buildingProduct!=null && ind!=-1)
				{
				
					// This is only a starting value; each frame recomputes it from frame time.
					int tickCargo = 10; 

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

					for (int i = 0; i < building.buildingProducts.Count; i++)
					{
						if(building.buildingProducts[i]==buildingProduct)
						{
							prodInd = i;
							break;
						}
					}

					if(buildingInd == -1 || prodInd == -1)
					{
						yield break;
					}

					while (true) {
						yield return new WaitForEndOfFrame ();
                        loadTime = Time.deltaTime;

                        // This gives roughly 300 units per second: a deltaTime of 0.02 gives 6.
                        // The value is then clamped to the cargo left and to the building's free
                        // space, so 4 units left with 10 free sends 4.
                        tickCargo = Mathf.CeilToInt(300 * loadTime);
						// The fe.cargo.Count > ind check covers the cargo list shrinking while the
						// transfer runs.
						if (fe.cargo.Count > ind && fe.cargo[ind].amount > 0 && building.GetAvaiableCapacity()>0) {

							if(fe.cargo[ind].amount < tickCargo)
							{
								tickCargo = fe.cargo[ind].amount;
							}
							if(building.GetAvaiableCapacity()<tickCargo)
							{
								tickCargo = building.GetAvaiableCapacity();
							}
							
							MgNetworkPlayer.GetInstance().CallCmdTransferFromVehicleToBuilding(netId,buildingInd,prodInd,tickCargo);
							
							// Save failures are logged with the product name, and the transfer
							// carries on.
							if(saveTick<60)
							{
								saveTick++;
							}else
							{
								saveTick=0;
							   try
							   {
									VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
								}
								catch (System.IO.IOException IOEx)
								{
									ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error",IOEx.Message+" in GenericTrigger.Unload "+fe.cargo[ind].farmProduct.productName,IOEx.StackTrace);
								}
								catch (Exception Ex)
								{
									ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error",Ex.Message+" in GenericTrigger.Unload "+fe.cargo[ind].farmProduct.productName,Ex.StackTrace);
								}
							}
							// hasStarted makes the effect start once, on the first unit moved. It
							// also limits the final save and effect stop to runs that moved
							// something.
							if (putAction && !hasStarted) {
								_currentVehicle.StartEffect (putAction);
							}
							hasStarted = true;
						} else {
							if (hasStarted) {
								MgNetworkPlayer.GetInstance().SaveVehicles();
								if (putAction) {
									_currentVehicle.StopEffect (putAction);
								}
							}
							StopCoroutine ("Unload");
							break;
						}	
					}
				}
			}		
		}
	}
	
	IEnumerator Load ()
	{
		bool hasStarted = false;
		// Load relies on _currentProduct being set by TriggerEnter; a product the building does
		// not stock ends it at once.
		BuildingProduct buildingProduct = building.GetProduct(_currentProduct);
		
		if(buildingProduct!=null)
		{
				
			int tickCargo = 10; 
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
			
			for (int i = 0; i < building.buildingProducts.Count; i++)
			{
				if(building.buildingProducts[i]==buildingProduct)
				{
					prodInd = i;
					break;
				}
			}
			
			if(buildingInd == -1 || prodInd == -1)
			{
				yield break;
			}
				
			while (true) {
				yield return new WaitForEndOfFrame ();
                loadTime = Time.deltaTime;

                tickCargo = Mathf.CeilToInt(300 * loadTime);
                // This mirrors Unload, but the amount is clamped to the building's stock and the
                // vehicle's free capacity. Here the get effect also starts the building and silo
                // effects.
                if (buildingProduct.amount > 0 && _currentVehicle.GetCurrentCapacity () > 0) {
					
					if(buildingProduct.amount < tickCargo)
					{
						tickCargo = buildingProduct.amount;
					}
					if(_currentVehicle.GetCurrentCapacity()<tickCargo)
					{
						tickCargo = _currentVehicle.GetCurrentCapacity();
					}
					
					MgNetworkPlayer.GetInstance().CallCmdTransferFromBuildingToVehicle(netId,buildingInd,prodInd,tickCargo);
					
					if(saveTick<60)
					{
						saveTick++;
					}else
					{
						saveTick=0;
						try
						{
							VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
						}
						catch (System.IO.IOException IOEx)
						{
							ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error",IOEx.Message+" in GenericTrigger.Load "+buildingProduct.farmProduct.productName,IOEx.StackTrace);
						}
						catch (Exception Ex)
						{
							ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error",Ex.Message+" in GenericTrigger.Load "+buildingProduct.farmProduct.productName,Ex.StackTrace);
						}
					}
					if (getAction && !hasStarted) {
						_currentVehicle.StartEffect (getAction);
						if (buildingEffect != null) {
							buildingEffect.StartEffect (getAction);
						}
						if (siloEffect != null) {
							siloEffect.StartEffect (getAction);
						}
					}
					hasStarted = true;
				} else {
					if (hasStarted) {
						MgNetworkPlayer.GetInstance().SaveVehicles();
						if (getAction) {
							_currentVehicle.StopEffect (getAction);
							if (buildingEffect != null) {
								buildingEffect.StopEffect (getAction);
							}
							if (siloEffect != null) {
								siloEffect.StopEffect (getAction);
							}
						}
					}
					StopCoroutine ("Load");
					break;
				}	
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
		// wroteSyncVars is always false, so the base class's result is returned unchanged.
		return wroteSyncVars | result;
	}
	
	public override void OnDeserialize (NetworkReader reader, bool initialState)
	{
		base.OnDeserialize (reader, initialState);
	}
}
