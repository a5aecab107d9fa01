/*
 * Networked base for farm vehicles and attached tools: it holds a synced cargo list, saves its
 * transform and cargo into a serializable record, and restores that cargo on the server when it
 * starts. Cargo edits on clients go through the player singleton, then server commands change the
 * synced list and fire a client RPC that reports the capacity change. Activation flows the same
 * way, from a local action through a server command to client RPCs that call the subclass's
 * Activate or Deactivate. Capacity, cargo and action queries combine this equipment with its
 * connected children, so attaching or detaching children changes every total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public abstract class FarmEquipment : NetworkBehaviour {

	[HideInInspector]
	public VehicleData vd;
	public bool needLowerAnimation = true;
	public bool isActive = false;
	public bool hideOnMap = false;

	public enum VehicleSlotType {
		FRONT,
		BACK,
		FRONT_HARVESTER
	}

	[System.Serializable]
	public class VehicleSlot {
		public VehicleSlotType slotType = new VehicleSlotType();
		public FarmEquipment equipment = null;
	}

	[System.Serializable]
	public class VehicleData {
		public float position_x;
		public float position_y;
		public float position_z;
		public float rotation_x;
		public float rotation_y;
		public float rotation_z;
		public float rotation_w;
		public int currentFuel;
		public CargoProductSave[] products;
		public string id = string.Empty;
		public string path = string.Empty;

		public Vector3 getPosition() {
			return new Vector3(position_x, position_y, position_z);
		}

		public Quaternion getRotation() {
			return new Quaternion(rotation_x, rotation_y, rotation_z, rotation_w);
		}
	}

	/// <summary>
	/// Equipment attached below this one; nearly every query and effect call walks this list.
	/// </summary>
	public List<FarmEquipment> connectedChildren = new List<FarmEquipment>();
	[HideInInspector]
	public int currentCapacity = 0;
	[HideInInspector]
	public bool needUpdate = false;

	/// <summary>
	/// Server-owned synced cargo, changed only inside the Cmd methods below.
	/// </summary>
	public SyncListCargoProduct cargo = new SyncListCargoProduct();

	public FarmVehicle vehicleObject = null;
	public FarmEquipment connectedParent = null;
	public Transform mapIcon = null;
	/// <summary>
	/// Map icon created in Awake, kept so DestroyMapPoint can remove it and its list item.
	/// </summary>
	private MapIconPoint vehcileMapPoint = null;
	public VehicleEffects effectsScript = null;

	public Vector3 spawnOffset = Vector3.zero;

	public Checkboxes checkboxes = null;

	public abstract void Init();
	public abstract void Activate();
	public abstract void Deactivate();

	public override void OnStartAuthority() {
		base.OnStartAuthority();
	}

	/// <summary>
	/// An empty cargo list on server start means nothing has been restored yet, so the saved
	/// products are loaded from vd before the base start logic runs.
	/// </summary>
	public override void OnStartServer() {
		if (cargo.Count == 0) {
			CmdSetSaveData();
		}
		base.OnStartServer();
	}

	public override void OnStartClient() {
		// On a pure client, local entries are dropped so that only server-synced cargo remains; a
		// host keeps the server's list.
		if (!NetworkServer.active)
			cargo.Clear();
		base.OnStartClient();
	}

	/// <summary>
	/// Routes the change through the player singleton instead of calling the command directly on
	/// this object.
	/// </summary>
	public void CargoRemove(CargoProduct cp) {
		MgNetworkPlayer.GetInstance().CargoRemove(cp, this);
	}

	[Command]
	public void CmdCargoRemove(CargoProduct cp) {
		cargo.Remove(cp);
		RpcCapacityChanged();
	}

	public void CargoAdd(CargoProduct cp) {
		MgNetworkPlayer.GetInstance().CargoAdd(cp, this);
	}

	[Command]
	public void CmdCargoAdd(CargoProduct cp) {
		cargo.Add(cp);
		RpcCapacityChanged();
	}

	public void CargoSet(int index, CargoProduct cp) {
		MgNetworkPlayer.GetInstance().CargoSet(index, cp, this);
	}

	[Command]
	public void CmdCargoSet(int index, CargoProduct cp) {
		// Out-of-range indexes are ignored, so no RPC is sent for them.
		if (index < 0 || index >= cargo.Count) {
			return;
		}
		cargo[index] = cp;
		RpcCapacityChanged();
	}

	void Awake() {
		// Registration and the first save snapshot happen only for equipment shown on the map;
		// Init runs in both cases.
		if (!hideOnMap) {
			//Create map icon
			Transform newMapIconObject = Instantiate(mapIcon);
			// The icon is scaled up and lifted 25 units so that it can be seen from the map view.
			newMapIconObject.localScale = new Vector3(25f, 25f, 25f);
			newMapIconObject.localPosition = new Vector3(0f, 25f, 0f);
			MapIconPoint newMapIcon = newMapIconObject.GetComponent<MapIconPoint>();
			Vehicle vehicle = this.gameObject.GetComponent<Vehicle>();
			if (vehicle != null) {
				newMapIcon.vehicle = vehicle;

			} else {
				// With no Vehicle component, the icon falls back to the FieldTool component, which
				// may also be absent.
				newMapIcon.vehicle = this.gameObject.GetComponent<FieldTool>();
			}
			newMapIcon.type = MapIconPoint.MapIconType.VEHICLE;
			newMapIcon.Refresh();
			vehcileMapPoint = newMapIcon;

			if (VehiclesManager.GetInstance() != null) {
				VehiclesManager.GetInstance().Set(this);
			}
			needUpdate = true;
			UpdateSaveData();
		}


		Init();
	}

	void OnDestroy() {
		DestroyMapPoint();
	}

	public void DestroyMapPoint() {
		if (vehcileMapPoint != null) {
			if (vehcileMapPoint.listItem != null)
				Destroy(vehcileMapPoint.listItem.gameObject);
			Destroy(vehcileMapPoint.gameObject);
		}
	}

	private void OnApplicationQuit() {
		UpdateSaveData();
	}

	public void Start() {
	}

	/// <summary>
	/// Searches only this equipment's own actions and returns the first match, or null; children
	/// are not searched.
	/// </summary>
	public FarmVehicleAction GetAction(FarmVehicleAction.FarmBuildingActions action) {
		foreach (FarmVehicleAction act in vehicleObject.actions) {
			if (act.action == action) {
				return act;
			}
		}
		return null;
	}

	/// <summary>
	/// Recursive: it collects own actions first, then each child's full subtree in list order.
	/// </summary>
	public List<FarmVehicleAction> GetActions() {
		List<FarmVehicleAction> l = new List<FarmVehicleAction>();
		foreach (FarmVehicleAction act in vehicleObject.actions) {
			l.Add(act);
		}
		foreach (FarmEquipment chil in connectedChildren) {
			foreach (FarmVehicleAction act in chil.GetActions()) {
				l.Add(act);
			}
		}
		return l;
	}

	public List<FarmVehicleAction> GetUIActions() {
		List<FarmVehicleAction> l = new List<FarmVehicleAction>();
		foreach (FarmVehicleAction act in vehicleObject.uiActions) {
			l.Add(act);
		}
		foreach (FarmEquipment chil in connectedChildren) {
			foreach (FarmVehicleAction act in chil.GetUIActions()) {
				l.Add(act);
			}
		}
		return l;
	}

	public void SendAction(FarmVehicleAction.FarmBuildingActions action) {
		FarmVehicleAction act = GetAction(action);
		if (act != null) {
			SendAction(act);
		} else if (action == FarmVehicleAction.FarmBuildingActions.DEACTIVATE) {
			Vehicle vehicle = (Vehicle) connectedParent;
			if (vehicle) {
				vehicle.topSpeedReduction = 0.75f;
			}
			CmdDeactivate();
		}
	}

	public void SendAction(FarmVehicleAction action) {

		switch (action.action) {
			case FarmVehicleAction.FarmBuildingActions.ACTIVATE:
				// The parent is treated as a Vehicle; the Unity bool check skips the speed and
				// flag changes when there is no parent.
				Vehicle vehicle = (Vehicle) connectedParent;
				if (vehicle) {
					vehicle.toolsActivated = true;
				}
				CmdActivate();
				break;

			case FarmVehicleAction.FarmBuildingActions.DEACTIVATE:
				vehicle = (Vehicle) connectedParent;
				if (vehicle) {
					// A factor of 0.75 is set on deactivation; the ACTIVATE branch does not change
					// it.
					vehicle.topSpeedReduction = 0.75f;
					vehicle.toolsActivated = false;
				}
				CmdDeactivate();
				break;
		}
		// The effect starts for any action type, including types the switch does not handle.
		StartEffect(action);
	}


	[Command]
	public void CmdActivate() {
		RpcActivate();
	}

	[Command]
	public void CmdDeactivate() {
		RpcDeactivate();
	}


	[ClientRpc]
	public void RpcActivate() {
		// Activate runs only where a Player instance exists, while RpcDeactivate has no such
		// check.
		if (Player.GetInstance() != null) {
			Activate();
		}
	}

	[ClientRpc]
	public void RpcDeactivate() {
		Deactivate();
	}

	public List<Checkboxes> GetCheckboxes() {
		List<Checkboxes> l = new List<Checkboxes>();
		if (checkboxes) {
			l.Add(checkboxes);
		}
		foreach (FarmEquipment chil in connectedChildren) {
			foreach (Checkboxes chilCheckboxes in chil.GetCheckboxes()) {
				l.Add(chilCheckboxes);
			}
		}
		return l;
	}

	public void StartEffect(FarmVehicleAction action) {
		if (effectsScript != null) {
			effectsScript.StartEffect(action);
		}
		foreach (FarmEquipment farmEq in connectedChildren) {
			farmEq.StartEffect(action);
		}
	}

	public void StopEffect(FarmVehicleAction action) {
		if (effectsScript != null) {
			effectsScript.StopEffect(action);
		}
		foreach (FarmEquipment farmEq in connectedChildren) {
			farmEq.StopEffect(action);
		}
	}

	/// <summary>
	/// Checks direct children only when asked; grandchildren are never searched.
	/// </summary>
	public bool HasCargo(string path, bool includeChildren = true) {
		foreach (CargoProduct cp in cargo) {
			if (cp.farmProductPath == path) {
				return true;
			}
		}
		if (includeChildren) {
			foreach (FarmEquipment chil in connectedChildren) {
				foreach (CargoProduct cp in chil.cargo) {
					if (cp.farmProductPath == path) {
						return true;
					}
				}
			}
		}
		return false;
	}

	public SyncListCargoProduct GetCargo() {
		return cargo;
	}

	/// <summary>
	/// Copies own cargo into a new list, then appends each direct child's entries.
	/// </summary>
	public List<CargoProduct> GetCargoAll() {
		SyncListCargoProduct newCargo = GetCargo();
		CargoProduct[] tempArray = new CargoProduct[newCargo.Count];
		newCargo.CopyTo(tempArray, 0);
		List<CargoProduct> retVal = new List<CargoProduct>(tempArray);
		foreach (FarmEquipment chil in connectedChildren) {
			SyncListCargoProduct chilCargo = chil.GetCargo();
			foreach (CargoProduct cp in chilCargo) {
				retVal.Add(cp);
			}
		}
		return retVal;
	}

	/// <summary>
	/// With no match, it returns a placeholder flagged isNull with amount 0, so callers test isNull
	/// rather than null.
	/// </summary>
	public CargoProduct GetCargo(string path) {
		foreach (CargoProduct cp in cargo) {
			if (cp.farmProductPath == path) {
				return cp;
			}
		}
		foreach (FarmEquipment chil in connectedChildren) {
			foreach (CargoProduct cp in chil.cargo) {
				if (cp.farmProductPath == path) {
					return cp;
				}
			}
		}
		CargoProduct fuck = new CargoProduct();
		fuck.amount = 0;
		fuck.farmProduct = null;
		fuck.isNull = true;
		return fuck;
	}

	/// <summary>
	/// Returns this, the first direct child holding the product, or null.
	/// </summary>
	public FarmEquipment GetProductOwner(string path) {
		foreach (CargoProduct cp in cargo) {
			if (cp.farmProductPath == path) {
				return this;
			}
		}
		foreach (FarmEquipment chil in connectedChildren) {
			foreach (CargoProduct cp in chil.cargo) {
				if (cp.farmProductPath == path) {
					return chil;
				}
			}
		}
		return null;
	}

	public int RemoveCargo(string path, int amount) {
		needUpdate = true;

		CargoProduct cargo = new CargoProduct();
		cargo.amount = 0;
		cargo.farmProduct = null;
		cargo.isNull = true;
		cargo.farmProductPath = path;
		int removedAmount = 0;

		FarmEquipment mainCargoHolder = GetProductOwner(path);
		int index = -1;
		if (mainCargoHolder != null) {

			// The loop does not break, so the last entry with this path wins, for both the index
			// and the value.
			for (int i = 0; i < mainCargoHolder.cargo.Count; ++i) {
				if (mainCargoHolder.cargo[i].farmProductPath == path) {
					index = i;
					cargo = mainCargoHolder.cargo[i];
				}
			}
		}

		if (!cargo.isNull) {
			// Example: 10 stored, 4 asked gives 4 removed and 6 written back at its index; 15
			// asked gives 10 removed and the entry deleted.
			if (cargo.amount <= amount) {
				removedAmount = cargo.amount;
				cargo.amount -= removedAmount;

				mainCargoHolder.RemoveFromCargo(cargo);
			} else {
				removedAmount = amount;
				cargo.amount -= removedAmount;
				mainCargoHolder.CargoSet(index, cargo);
			}
			return removedAmount;
		}

		return 0;
	}

	/// <summary>
	/// Removes the matching entry here and, recursively, from every child, not only from the owner.
	/// </summary>
	void RemoveFromCargo(CargoProduct cargoProduct) {
		CargoRemove(cargoProduct);
		foreach (FarmEquipment chil in connectedChildren) {
			chil.RemoveFromCargo(cargoProduct);
		}
	}

	public int RemoveAllCargo(string path, int maxCapacity) {
		needUpdate = true;

		CargoProduct cargo = new CargoProduct();
		cargo.farmProduct = null;
		cargo.amount = 0;
		cargo.isNull = true;
		FarmEquipment mainVehicle = null;
		int index = -1;

		int removed = 0;
		// Own cargo is searched first, and children are searched only when this equipment has no
		// match.
		if (HasCargo(path, true)) {
			for (int i = 0; i < this.cargo.Count; ++i) {
				if (this.cargo[i].farmProductPath == path) {
					cargo = this.cargo[i];
					mainVehicle = this;
					index = i;
				}
			}
			if (cargo.isNull)
				foreach (FarmEquipment chil in connectedChildren) {
					for (int j = 0; j < chil.cargo.Count; ++j) {
						if (chil.cargo[j].farmProductPath == path) {
							cargo = chil.cargo[j];
							mainVehicle = chil;
							index = j;
						}
					}
				}
		}


		if (!cargo.isNull) {
			// The amount is compared as weight against maxCapacity. Example: amount 10 and weight
			// 5 give 50; with maxCapacity 60 all 10 go, and with 30 it removes RoundToInt(30/5)=6,
			// leaving 4.
			if (cargo.amount * cargo.farmProduct.weight < maxCapacity) {
				removed = cargo.amount;

				CargoRemove(cargo);
				foreach (FarmEquipment chil in connectedChildren) {
					chil.CargoRemove(cargo);
				}
			} else {
				removed = Mathf.RoundToInt(maxCapacity / cargo.farmProduct.weight);
				cargo.amount -= removed;
				mainVehicle.CargoSet(index, cargo);
			}
		}
		return removed;
	}

	public void AddCargo(FarmProduct product, int amount) {
		// Compares against total capacity, not free space. Otherwise the cargo goes to the first
		// direct child big enough for one unit, and with no such child nothing is added.
		if (vehicleObject.capacity >= product.weight) {
			needUpdate = true;
			CargoProduct cargo = new CargoProduct();
			cargo.farmProduct = product;
			cargo.amount = amount;
			CargoAdd(cargo);
		} else {
			foreach (FarmEquipment chil in connectedChildren) {
				if (chil.vehicleObject.capacity >= product.weight) {
					chil.AddCargo(product, amount);
					break;
				}
			}
		}
	}

	public int GetCapacityPercent() {
		if (GetCapacity() > 0 && GetMaxCapacity() > 0) {
			// Load as a percent of max, rounded up. Example: max 200, load 50 gives
			// 100/(200/50)=25.
			return Mathf.CeilToInt(100f / ((float) GetMaxCapacity() / GetCapacity()));
		} else {
			return 0;
		}

	}

	public bool HasCapacity() {

		// Zero own capacity defers to the children recursively; any non-zero capacity returns true
		// even when full.
		if (vehicleObject.capacity == 0) {
			foreach (FarmEquipment chil in connectedChildren) {
				if (chil.HasCapacity())
					return true;
			}
		} else {
			return true;
		}
		return false;
	}

	public int GetCurrentCapacity() {
		// Despite the name, returns the free space: max 200 with load 50 gives 150, clamped at 0
		// when overloaded.
		int currentCapacity = GetMaxCapacity() - GetCapacity();
		if (currentCapacity < 0) currentCapacity = 0;
		return currentCapacity;
	}

	/// <summary>
	/// Returns the current load as weight times amount, for this equipment and direct children
	/// only; entries without a resolved farmProduct add nothing.
	/// </summary>
	public int GetCapacity() {
		int capacity = 0;
		foreach (CargoProduct cargoProduct in cargo) {
			if (cargoProduct.farmProduct != null)
				capacity += (cargoProduct.farmProduct.weight * cargoProduct.amount);
		}
		foreach (FarmEquipment chil in connectedChildren) {
			if (chil != null)
				foreach (CargoProduct cargoProduct in chil.cargo) {
					if (cargoProduct.farmProduct != null)
						capacity += (cargoProduct.farmProduct.weight * cargoProduct.amount);
				}
		}
		return capacity;
	}

	public int GetMaxCapacity() {
		int maxCapacity = 0;
		maxCapacity += vehicleObject.capacity;
		foreach (FarmEquipment chil in connectedChildren) {
			maxCapacity += chil.vehicleObject.capacity;
		}
		return maxCapacity;
	}

	public virtual int GetFuelCapacity() {
		// Room left in the tank: 100 fuel capacity with 30 current gives 70. It reads vd, so it
		// needs the save record to exist.
		return vehicleObject.fuel - vd.currentFuel;
	}

	public int GetMaxFuelCapacity() {
		return vehicleObject.fuel;
	}

	public bool CanPickup(FarmProduct product) {
		foreach (FarmProduct fp in vehicleObject.canPickUp) {
			if (fp == product) {
				return true;
			}
		}
		foreach (FarmEquipment chil in connectedChildren) {
			foreach (FarmProduct fp in chil.vehicleObject.canPickUp) {
				if (fp == product) {
					return true;
				}
			}
		}
		return false;
	}

	[ClientRpc]
	public void RpcCapacityChanged() {
		if (Player.GetInstance() != null) {
			EventsManager.GetInstance().VehicleCapacityChanged(this);
		}
	}

	[Command]
	public void CmdRefreshCargo() {
		// Marks index 0 dirty so the list resyncs to clients.
		cargo.Dirty(0);
	}

	[Command]
	public void CmdSetSaveData() {
		if (vd != null) {
			SetChildSaveData(vd);
			cargo.Clear();
			if (vd.products != null) {
				foreach (CargoProductSave pro in vd.products) {
					CargoProduct newProduct = new CargoProduct();
					// On equipment that shows bales, the restored amount is capped at the number
					// of bale slots, and the save entry itself is overwritten too.
					if (this.gameObject.GetComponent<CargoBaleShow>() != null && pro.amount > this.gameObject.GetComponent<CargoBaleShow>().showElements.Length) {
						pro.amount = this.gameObject.GetComponent<CargoBaleShow>().showElements.Length;
					}
					newProduct.amount = pro.amount;
					// Only the path is restored here, not the farmProduct reference that
					// GetCapacity needs.
					newProduct.farmProductPath = pro.path;
					cargo.Add(newProduct);
					cargo.Dirty(0);
				}
				RpcCapacityChanged();
			}
		}
	}

	public abstract void UpdateChildSaveData(VehicleData vd);

	public abstract void SetChildSaveData(VehicleData vd);

	/// <summary>
	/// Runs only on the server; UNET skips the call on clients.
	/// </summary>
	[ServerCallback]
	public void UpdateSaveData() {
		if (vd == null) vd = new VehicleData();
		if (vehicleObject == null) return;
		vd.path = vehicleObject.resourcesPath;
		vd.id = vehicleObject.name;
		if (transform != null) {
			vd.position_x = this.transform.position.x;
			FieldTool fieldTool = GetComponent<FieldTool>();
			if (fieldTool != null) {
				// A zero originToolPos counts as unset and is filled from the current position, so
				// the saved height comes from that first recorded position.
				if (fieldTool.originToolPos == Vector3.zero) {
					fieldTool.originToolPos = fieldTool.transform.position;
				}
				vd.position_y = fieldTool.originToolPos.y;
			} else {
				vd.position_y = this.transform.position.y;
			}

			vd.position_z = this.transform.position.z;
			// Only the y and w parts of the rotation are stored, with x and z saved as 0.
			vd.rotation_x = 0;
			vd.rotation_y = this.transform.rotation.y;
			vd.rotation_z = 0;
			vd.rotation_w = this.transform.rotation.w;
		}
		if (cargo.Count > 0) {
			List<CargoProductSave> products = new List<CargoProductSave>();
			foreach (CargoProduct cargoProduct in cargo) {
				CargoProductSave nCargo = new CargoProductSave();
				nCargo.amount = cargoProduct.amount;
				nCargo.path = cargoProduct.farmProductPath;
				products.Add(nCargo);
			}
			vd.products = products.ToArray();
		} else {
			// An empty array instead of null keeps the saved record consistent for CmdSetSaveData.
			vd.products = new CargoProductSave[0];
		}
		UpdateChildSaveData(vd);
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState) {
		// With empty cargo and no Player instance, a placeholder entry is added and the stream is
		// not read; this applies only while cargo is empty.
		if (cargo.Count == 0 && Player.GetInstance() == null) {
			CargoProduct cargoProducts = new CargoProduct();
			cargoProducts.amount = 0;
			cargoProducts.farmProduct = null;
			cargoProducts.isNull = true;
			cargo.Add(cargoProducts);
		} else {
			base.OnDeserialize(reader, initialState);
		}
	}
}
