using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

// The vehicles and tools of the current slot: spawning, garage spots, save and load (vehicles_<slot>.mg).
public class VehiclesManager : MonoBehaviour {
	private static VehiclesManager _instance = null;

	public delegate void GameStartedAction();
	// Raised after saved or default vehicles were spawned, so VehicleConnection re-attaches tools lying at their hitch.
	public static event GameStartedAction OnGameStarted;

	// Garage spots where bought, shown and reset vehicles are placed.
	public SpawnPoint[] garageSpots;
	// A spot is taken while some equipment stands closer than this.
	public float spotRadius = 3f;

	private List<FarmEquipment> _allEquipment = new List<FarmEquipment>();
	private List<Vehicle> _vehicles = new List<Vehicle>();

	public static VehiclesManager GetInstance() {
		if (_instance == null) {
			GameObject go = GameObject.Find("VehiclesManager");
			if (go != null) {
				_instance = go.GetComponent<VehiclesManager>();
			}
		}
		return _instance;
	}

	void Awake() {
		_instance = this;
	}

	// Destroyed equipment drops out of both lists.
	public List<FarmEquipment> allEquipment {
		get {
			_allEquipment.RemoveAll(fe => fe == null);
			return _allEquipment;
		}
	}

	public List<Vehicle> vehicles {
		get {
			_vehicles.RemoveAll(v => v == null);
			return _vehicles;
		}
	}

	public void Set(FarmEquipment fe) {
		if (!_allEquipment.Contains(fe)) {
			_allEquipment.Add(fe);
			if (fe is Vehicle) {
				_vehicles.Add((Vehicle) fe);
			}
		}
	}

	public void CreateVehicle(FarmEquipment.VehicleData vd) {
		// A copy, so playing never changes the defaults of the scene.
		vd = (FarmEquipment.VehicleData) typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vd, null);
		Spawn(vd, vd.getPosition(), vd.getRotation());
		GameStarted();
	}

	public void Add(FarmVehicle fv) {
		FarmEquipment.VehicleData vd = new FarmEquipment.VehicleData();
		vd.path = fv.resourcesPath;
		vd.id = fv.name;
		vd.currentFuel = fv.fuel;
		SpawnPoint spot = GetFreeSpot();
		Transform place = spot != null ? spot.transform : transform;
		GameObject go = Spawn(vd, place.position, place.rotation);
		if (go != null) {
			go.transform.position += go.GetComponent<FarmEquipment>().spawnOffset;
		}
	}

	GameObject Spawn(FarmEquipment.VehicleData vd, Vector3 position, Quaternion rotation) {
		GameObject prefab = Resources.Load(vd.path, typeof(GameObject)) as GameObject;
		if (prefab == null) {
			Debug.LogError("VehiclesManager: no vehicle prefab at " + vd.path);
			return null;
		}
		GameObject go = Instantiate(prefab, position, rotation);
		FarmEquipment fe = go.GetComponent<FarmEquipment>();
		// Set before Spawn: OnStartServer restores fuel and cargo from it.
		fe.vd = vd;
		Set(fe);
		NetworkServer.Spawn(go, fe.vehicleObject.assetId);
		return go;
	}

	void GameStarted() {
		if (OnGameStarted != null) {
			OnGameStarted();
		}
	}

	string SavePath(int slot) {
		return Application.persistentDataPath + "/vehicles_" + slot + ".mg";
	}

	public void Save(int slot) {
		List<FarmEquipment.VehicleData> data = new List<FarmEquipment.VehicleData>();
		foreach (FarmEquipment fe in allEquipment) {
			fe.UpdateSaveData();
			if (fe.vd != null && fe.vd.path != string.Empty) {
				data.Add(fe.vd);
			}
		}
		MGFile.Save(data, SavePath(slot));
	}

	public void Load(int slot) {
		string path = SavePath(slot);
		if (MGFile.Exists(path)) {
			try {
				foreach (FarmEquipment.VehicleData vd in MGFile.Load<List<FarmEquipment.VehicleData>>(path)) {
					Spawn(vd, vd.getPosition(), vd.getRotation());
				}
			} catch (System.Exception exc) {
				ErrorEventsManager.GetInstance().GameException("Load vehicles data general error", exc.Message, exc.StackTrace);
			}
		}
		GameStarted();
	}

	// Cycles through the vehicles in the world (hidden ones skipped); the first one when current is null.
	public Vehicle GetNextVehicle(Vehicle current = null) {
		List<Vehicle> list = vehicles;
		int start = list.IndexOf(current);
		for (int i = 1; i <= list.Count; i++) {
			Vehicle v = list[(start + i) % list.Count];
			if (v.gameObject.activeSelf) {
				return v;
			}
		}
		return null;
	}

	SpawnPoint GetFreeSpot() {
		if (garageSpots == null) {
			return null;
		}
		foreach (SpawnPoint spot in garageSpots) {
			if (spot == null || !spot.isActive) {
				continue;
			}
			bool taken = false;
			foreach (FarmEquipment fe in allEquipment) {
				if (fe.gameObject.activeSelf && Vector3.Distance(fe.transform.position, spot.transform.position) < spotRadius) {
					taken = true;
					break;
				}
			}
			if (!taken) {
				return spot;
			}
		}
		return null;
	}

	public bool HasGarageSpace() {
		return GetFreeSpot() != null;
	}

	public void ResetVehicleInGarage(GameObject go) {
		SpawnPoint spot = GetFreeSpot();
		if (spot == null) {
			return;
		}
		Rigidbody body = go.GetComponent<Rigidbody>();
		if (body != null) {
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
		go.transform.rotation = spot.transform.rotation;
		go.transform.position = spot.transform.position + go.GetComponent<FarmEquipment>().spawnOffset;
	}

	// Takes one vehicle of this model out of the garage to a free spot.
	public void Show(FarmVehicle fv) {
		foreach (FarmEquipment fe in allEquipment) {
			if (fe.vehicleObject == fv && !fe.gameObject.activeSelf) {
				fe.gameObject.SetActive(true);
				ResetVehicleInGarage(fe.gameObject);
				fv.isOutside = true;
				return;
			}
		}
	}

	// Puts one free-standing vehicle of this model away; it stays registered and saved.
	public void Hide(FarmVehicle fv) {
		foreach (FarmEquipment fe in allEquipment) {
			if (fe.vehicleObject == fv && fe.gameObject.activeSelf && fe.connectedParent == null) {
				CarUserControl user = fe.GetComponent<CarUserControl>();
				if (user != null && user.isCurrent) {
					continue;
				}
				fe.gameObject.SetActive(false);
				fv.isOutside = false;
				return;
			}
		}
	}
}
