/*
 * Fits out the vehicles. VehicleAssets changes loaded prefabs and assets: it adds cab cameras to
 * the tractor and a new pickup, creates a detach action, and gives the field tractor's hitches
 * animators and its assistant disabled AI components. It also builds a header trailer prefab
 * linked from the header and adds three flat AI upgrades to the store. VehicleScene builds the
 * scene objects: the audio manager, the driving HUD and steering types, the tool, AI and detach
 * buttons, the fuel station and pump, the field collider, the garage spots, the dealer, the
 * player's map row and the garage reset. It uses pickupAsset and detachAction, so VehicleAssets
 * has to run first.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;

// The vehicles' part of the world: a second car model, the AI upgrades, the driving controls of the HUD,
// the fuel station and pump, the vehicle dealer and the garage.
public static partial class World
{
	public static FarmCar pickupAsset;
	public static FarmVehicleAction detachAction;
	public static VehicleDealer dealer;
	public static GarageReset garage;
	public static SpawnPoint[] garageSpots;
	public static FuelTrigger fuelStation;
	public static FuelBuildingActivator fuelPump;

	static partial void VehicleAssets()
	{
		CabCamera(tractorPrefab);
		pickupAsset = Car("Pickup", FarmVehicle.FarmVehicleTypes.Other, 100, 8000, 80);
		// VehiclePrefab returns the pickup's prefab, which CabCamera then changes.
		CabCamera(VehiclePrefab(pickupAsset));
		detachAction = Asset<FarmVehicleAction>("Detach");
		detachAction.action = FarmVehicleAction.FarmBuildingActions.DISCONNECT;
		// The field tractor's hitches lift their tools (the animator's "Height"); the assistant can drive it.
		GameObject ft = Resources.Load<GameObject>(fieldTractorAsset.resourcesPath);
		// The true argument includes inactive children, so hidden hitches get an Animator too.
		foreach (VehicleConnection c in ft.GetComponentsInChildren<VehicleConnection>(true)) {
			c.anim = c.gameObject.AddComponent<Animator>();
		}
		Vehicle v = ft.GetComponent<Vehicle>();
		// Both AI parts start disabled. The tracker steers through this controller, and the
		// controller casts from the tractor's root transform.
		v.aiControler = ft.AddComponent<CarAIControl>();
		v.aiControler.rayCastPosition = ft.transform;
		v.aiControler.enabled = false;
		v.aiTracker = ft.AddComponent<WaypointProgressTracker>();
		v.aiTracker.control = v.aiControler;
		v.aiTracker.enabled = false;
		// The header rides on its trailer while it is off the harvester.
		FarmTool trailer = Asset<FarmTool>("HeaderTrailer");
		trailer.vehicleName = "Header trailer";
		GameObject go = Child(prefabs, "HeaderTrailer");
		go.AddComponent<NetworkIdentity>();
		// The trailer is kinematic, so physics does not move it.
		go.AddComponent<Rigidbody>().isKinematic = true;
		FieldTool tool = go.AddComponent<FieldTool>();
		tool.vehicleObject = trailer;
		tool.hideOnMap = true;
		HeaderTrailer ht = go.AddComponent<HeaderTrailer>();
		ht.headerPosition = Child(go, "HeaderPosition").transform;
		// From here the header prefab's FieldTool, not the trailer's, is changed: it is pointed at
		// the trailer prefab and at its own Colliders child.
		tool = Resources.Load<GameObject>(header.resourcesPath).GetComponent<FieldTool>();
		tool.headerTrailerPrefab = ht;
		tool.toolColliders = Child(tool.gameObject, "Colliders");
		// Each upgrade has no levels and costs 5000 coins. Each is registered and stored like
		// those built by Upgrade.
		foreach (string name in new[] { "AIAutoFuel", "AIAutoSeeds", "AIAutoCrop" }) {
			FarmBuildingUpgrade u = Asset<FarmBuildingUpgrade>(name);
			u.inappKey = u.upgradeName = name;
			u.hasLevels = false;
			u.coinPrice = 5000;
			Resources.Register("BuildingUpgrades/" + name, u);
			store.Add(u);
		}
	}

	// The outside view is the prefab's first camera point; the cab view comes second.
	static void CabCamera(GameObject prefab)
	{
		// The prefab must already hold at least one camera point. All points after the first are
		// dropped, leaving exactly the outside view and the new cab point.
		Vehicle v = prefab.GetComponent<Vehicle>();
		v.cameraPoints[0].modelIsVisible = true;
		v.cameraPoints[0].distance = 8f;
		CameraPoint cab = Child(prefab, "CabCamera").AddComponent<CameraPoint>();
		cab.isStatic = true;
		v.cameraPoints = new CameraPoint[] { v.cameraPoints[0], cab };
	}

	static VehicleButton VehicleButton(GameObject parent, EventsManager.VehicleAction action, bool shown)
	{
		// The child is named after the action, for example "ExitButton". The shown flag sets only
		// the Body's active state.
		VehicleButton b = Child(parent, action + "Button").AddComponent<VehicleButton>();
		b.buttonAction = action;
		b.body = Child(b.gameObject, "Body");
		b.body.AddComponent<Button>();
		b.vehicleLabel = UIText(b.body, "Label");
		b.body.SetActive(shown);
		return b;
	}

	static GameObject ButtonObject(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<Button>();
		return go;
	}

	static T Popup<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = Child(parent, name);
		go.AddComponent<Animator>();
		return go.AddComponent<T>();
	}

	static partial void VehicleScene()
	{
		GameObject audio = Inactive("AudioManager");
		// The object stays inactive until its fields are set; on SetActive, Awake makes it the
		// instance AudioManager.GetInstance returns.
		AudioManager am = audio.AddComponent<AudioManager>();
		am.ambientMixer = new AudioMixer();
		am.outsideVehicleSnapshot = am.ambientMixer.FindSnapshot("Outside");
		am.insideVehicleSnapshot = am.ambientMixer.FindSnapshot("Inside");
		audio.SetActive(true);

		// The HUD: enter on foot; leave, switch, camera, steering, tools and the assistant while driving.
		UIControl control = UIControl.GetInstance();
		GameObject driving = control.drivingContent;
		// The Enter button sits on the UI root, outside the driving content, and starts hidden, as
		// do Raise and GoDown.
		VehicleButton(control.gameObject, EventsManager.VehicleAction.Enter, false);
		VehicleButton(driving, EventsManager.VehicleAction.Exit, true);
		VehicleButton(driving, EventsManager.VehicleAction.Change, true);
		VehicleButton(driving, EventsManager.VehicleAction.CameraChange, true);
		VehicleButton(driving, EventsManager.VehicleAction.Raise, false);
		VehicleButton(driving, EventsManager.VehicleAction.GoDown, false);
		UIDrivingType types = Child(driving, "DrivingType").AddComponent<UIDrivingType>();
		GameObject sliders = Child(types.gameObject, "Sliders");
		// The existing speed and turn sliders are moved into the Sliders container, keeping their
		// local layout because worldPositionStays is false.
		control.speedSlider.transform.SetParent(sliders.transform, false);
		control.turnSlider.transform.SetParent(sliders.transform, false);
		GameObject arrows = Child(types.gameObject, "Arrows");
		foreach (UIArrowsSteering.ButtonType t in new[] { UIArrowsSteering.ButtonType.ARROW_LEFT, UIArrowsSteering.ButtonType.ARROW_RIGHT, UIArrowsSteering.ButtonType.THROTTLE, UIArrowsSteering.ButtonType.BREAK }) {
			// Each arrow child is named after its enum value, for example "THROTTLE".
			UIArrowsSteering arrow = Child(arrows, t.ToString()).AddComponent<UIArrowsSteering>();
			arrow.type = t;
		}
		// Each steering type is paired with the container it shows.
		types.types = new UIDrivingType.DrivingType[] { DrivingType(GameSteeringType.SteeringType.SLIDERS, sliders), DrivingType(GameSteeringType.SteeringType.ARROWS, arrows) };

		VehicleActivate onOff = Child(driving, "ToolOnOff").AddComponent<VehicleActivate>();
		onOff.activate = ButtonObject(onOff.gameObject, "On");
		onOff.deactivate = ButtonObject(onOff.gameObject, "Off");
		onOff.activateAction = activate;
		onOff.deactivateAction = deactivate;
		UIVehicleAI ai = control.aiButton.AddComponent<UIVehicleAI>();
		ai.button = ButtonObject(ai.gameObject, "Button");
		ai.activate = Child(ai.button, "Start");
		ai.deactivate = Child(ai.button, "Stop");
		UIVehicleDeattach detach = Child(driving, "Detach").AddComponent<UIVehicleDeattach>();
		detach.button = ButtonObject(detach.gameObject, "Button");
		detach.vehicleAction = detachAction;
		// The detach button gets a reference to the AI button.
		detach.AIbutton = ai;

		// GameObject.Find only finds active objects, so an active "NoFuel" object must already be
		// in the scene.
		GameObject.Find("NoFuel").AddComponent<Animator>();
		GameObject station = Inactive("FuelStation");
		station.AddComponent<NetworkIdentity>();
		station.AddComponent<BoxCollider>().isTrigger = true;
		fuelStation = station.AddComponent<FuelTrigger>();
		fuelStation.building = fuelTank;
		fuelStation.fuel = fuel;
		station.SetActive(true);
		GameObject pump = Inactive("FuelPump");
		pump.AddComponent<NetworkIdentity>();
		pump.AddComponent<BoxCollider>().isTrigger = true;
		fuelPump = pump.AddComponent<FuelBuildingActivator>();
		fuelPump.fuel = fuel;
		pump.SetActive(true);

		// The field's area, which the assistant's route covers.
		field.GetComponent<BoxCollider>().size = new Vector3(field.fieldWidth, 2f, field.fieldHeight);

		// Two garage spots beside the farm; the dealer sells the tractor and the pickup.
		GameObject spots = Child(null, "Garage");
		// The spots sit 6 apart along local z: Spot0 at 0 and Spot1 at 6, under a root placed at x
		// = -20.
		spots.transform.position = new Vector3(-20f, 0f, 0f);
		garageSpots = new SpawnPoint[2];
		for (int i = 0; i < garageSpots.Length; i++) {
			garageSpots[i] = Child(spots, "Spot" + i).AddComponent<SpawnPoint>();
			garageSpots[i].transform.localPosition = new Vector3(0f, 0f, i * 6f);
		}
		VehiclesManager.GetInstance().garageSpots = garageSpots;

		GameObject dealerUI = Inactive("VehicleDealer");
		dealer = dealerUI.AddComponent<VehicleDealer>();
		dealer.rightSideOverlay = Child(dealerUI, "Overlay");
		dealer.confirmPopup = Popup<VehicleDealerConfirm>(dealerUI, "Confirm");
		dealer.confirmPopup.vehicleName = UIText(dealer.confirmPopup.gameObject, "Name");
		dealer.fullPopup = Popup<VehicleDealerFull>(dealerUI, "Full");
		dealer.buyConfirm = Popup<VehicleDealerBuyConfirm>(dealerUI, "BuyConfirm");
		dealer.buyConfirm.vehicleName = UIText(dealer.buyConfirm.gameObject, "Name");
		dealer.sellConfirm = Popup<VehicleDealerSellConfirm>(dealerUI, "SellConfirm");
		dealer.sellConfirm.vehicleName = UIText(dealer.sellConfirm.gameObject, "Name");
		// One DealerCarBox per car, named after its vehicleName and linked back to the dealer.
		foreach (FarmCar car in new[] { tractorAsset, pickupAsset }) {
			DealerCarBox box = Child(dealerUI, car.vehicleName).AddComponent<DealerCarBox>();
			box.dealer = dealer;
			box.vehicle = car;
		}

		// The map's row of the player, with its reset button.
		GameObject row = Inactive("PlayerRow");
		// The row is placed under the UI control, keeping its local layout.
		row.transform.SetParent(control.transform, false);
		row.AddComponent<MapItemPlayer>().resetButton = ButtonObject(row, "Reset").GetComponent<Button>();
		row.SetActive(true);

		GameObject garageUI = Inactive("GarageReset");
		garage = garageUI.AddComponent<GarageReset>();
		// The garage uses the same confirm and full popup types as the dealer and is linked to it.
		garage.confirmPopup = Popup<VehicleDealerConfirm>(garageUI, "Confirm");
		garage.confirmPopup.vehicleName = UIText(garage.confirmPopup.gameObject, "Name");
		garage.fullPopup = Popup<VehicleDealerFull>(garageUI, "Full");
		garage.dealer = dealer;
		garageUI.SetActive(true);
		// The mark is a trigger collider under the garage root.
		Child(spots, "GarageMark").AddComponent<GarageMarkActivator>().gameObject.AddComponent<BoxCollider>().isTrigger = true;
	}

	static UIDrivingType.DrivingType DrivingType(GameSteeringType.SteeringType type, GameObject container)
	{
		UIDrivingType.DrivingType t = new UIDrivingType.DrivingType();
		t.type = type;
		t.container = container;
		return t;
	}
}
