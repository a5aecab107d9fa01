/*
 * Builds the game world in code, with no scene file, in two passes. The assets are built once into
 * an inactive "Prefabs" holder. The scene objects are built again on every call to Build. Shared
 * static fields and lists carry assets from the first pass to the second: the store, the
 * buildings, the starting stock and the default vehicles. Each scene object is made inactive,
 * wired and then activated. The partial hooks let the other World files add their own assets and
 * scene objects at fixed points. Call order is Build, then NewSlot or a slot lookup, then Play.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

// The game world that the scene and its assets would hold, built headless: the assets once per run
// (registered with Resources as the project's folders would hold them), the scene anew for each world.
public static partial class World
{
	/// <summary>
	/// Null until the first Build. Its null check is the only thing that keeps BuildAssets from
	/// running a second time.
	/// </summary>
	public static GameObject prefabs;
	public static FarmProduct wheat, corn, grass, hay, straw, fuel, wheatSeed, cornSeed, grassSeed, fertilizer, milk;
	public static FarmAnimal cow;
	public static FarmBuilding silo, barn, fuelTank, cowshed;
	public static FarmCar tractorAsset;
	public static GameObject playerPrefab, tractorPrefab, vehicleIconPrefab;
	public static UITwoChoiceDialog choiceDialog;
	/// <summary>
	/// Filled by Product, Car and the tools' ToolObject, in that creation order. BuildScene copies
	/// it into the payment catalogue. Nothing clears this list or the three below it, so running
	/// BuildAssets twice would duplicate every entry.
	/// </summary>
	public static List<Inapp> store = new List<Inapp>();
	public static List<FarmBuilding> buildings = new List<FarmBuilding>();
	/// <summary>
	/// BuildScene writes these entries into SaveData's private "resources" field.
	/// </summary>
	public static List<SaveData.DefaultProductData> startStock = new List<SaveData.DefaultProductData>();
	/// <summary>
	/// BuildScene writes these entries into SaveData's private "defaultVehicles" field.
	/// </summary>
	public static List<FarmEquipment.VehicleData> defaultVehicles = new List<FarmEquipment.VehicleData>();

	// Each part of the game adds its assets and its scene objects here (World*.cs).
	static partial void FieldAssets();
	static partial void FieldScene();
	static partial void VehicleAssets();
	static partial void VehicleScene();
	static partial void TradeAssets();
	static partial void TradeScene();
	static partial void NetworkScene();
	static partial void ScreenAssets();
	static partial void ScreenScene();

	// A fresh world: the scene is cleared and built again; the assets stay, as in the running game.
	public static void Build()
	{
		// The reset comes first, so the previous world's scene objects are gone before the new
		// ones are created.
		Engine.Reset();
		if (prefabs == null) {
			prefabs = new GameObject("Prefabs");
			// Components on an inactive GameObject do not receive Awake or OnEnable. Every
			// template under this holder therefore stays dormant, whatever its fields hold.
			prefabs.SetActive(false);
			// The holder is passed to Engine.KeepOnReset. Together with the null check above, this
			// lets the assets carry over into later worlds.
			Engine.KeepOnReset(prefabs);
			BuildAssets();
		}
		// Runs on every call, so each world gets fresh managers, HUD and fields that point at the
		// same assets.
		BuildScene();
	}

	public static GameSlots.GameSlot NewSlot()
	{
		return GameController.getInstance().gameSlots.CreateSlot();
	}

	// Starts the slot as the menu's play button does, and runs the first frame.
	public static void Play(GameSlots.GameSlot slot)
	{
		GameController.getInstance().StartGame(slot);
		// Runs one frame, so the objects that StartGame created have been updated once before Play
		// returns.
		Engine.RunFrame();
	}

	// ---- helpers ----

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		// A null parent leaves the object at the scene root. With worldPositionStays false the new
		// object keeps its identity local transform, so it sits on its parent's origin.
		go.transform.SetParent(parent == null ? null : parent.transform, false);
		return go;
	}

	// A scene object, inactive until its fields are set, as Unity deserializes before Awake.
	public static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		// Callers must call SetActive(true) themselves once the fields are set; until then the
		// object's components stay dormant.
		go.SetActive(false);
		return go;
	}

	public static T Asset<T>(string name) where T : ScriptableObject
	{
		T a = ScriptableObject.CreateInstance<T>();
		a.name = name;
		return a;
	}

	// Private inspector fields ([SerializeField]) are set as the scene file would set them.
	public static void SetField(object target, string field, object value)
	{
		// These binding flags find only fields declared on the target's own type, plus public
		// inherited ones. A private field declared in a base class is not found. GetField then
		// returns null and SetValue throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	public static T Product<T>(string name, string unit, int price, int weight) where T : FarmProduct
	{
		T p = Asset<T>(name);
		p.productName = name;
		// For example, "Wheat" is registered under "Products/Wheat".
		p.path = "Products/" + name;
		p.unit = unit;
		p.coinPrice = price;
		p.weight = weight;
		// The atlas name and icon name match the keys that Icon registers in ScreenAssets, for
		// example "icons_atlas/Wheat".
		p.iconAtlasName = "icons_atlas";
		p.iconName = name;
		Resources.Register(p.path, p);
		// Every product enters the store catalogue, and so the payment system.
		store.Add(p);
		return p;
	}

	/// <summary>
	/// The buildings list's order becomes the order of the map icons and the accordion items.
	/// </summary>
	public static T Building<T>(string name, FarmBuilding.buildingTypes type, int capacity, params FarmProduct[] products) where T : FarmBuilding
	{
		T b = Asset<T>(name);
		b.buildingName = name;
		b.buildingType = type;
		b.capacity = capacity;
		b.iconAtlasName = "icons_atlas";
		b.iconName = name;
		foreach (FarmProduct p in products) {
			BuildingProduct bp = new BuildingProduct();
			// Each product gets one BuildingProduct, named after the building and the product, for
			// example "Silo_Wheat".
			bp.buildingProductName = name + "_" + p.productName;
			bp.farmProduct = p;
			b.buildingProducts.Add(bp);
		}
		buildings.Add(b);
		return b;
	}

	public static void Stock(FarmBuilding building, FarmProduct product, int amount)
	{
		// Records one starting amount per building and product pair, for example 2000 wheat in the
		// silo. A second call for the same pair adds a second entry.
		SaveData.DefaultProductData d = new SaveData.DefaultProductData();
		d.building = building;
		d.product = product;
		d.amount = amount;
		startStock.Add(d);
	}

	public static FarmEquipment.VehicleData DefaultVehicle(FarmVehicle asset, Vector3 position, int fuelAmount)
	{
		FarmEquipment.VehicleData vd = new FarmEquipment.VehicleData();
		vd.path = asset.resourcesPath;
		// The id is the asset's name, which Car sets to the vehicle name.
		vd.id = asset.name;
		vd.position_x = position.x;
		vd.position_y = position.y;
		vd.position_z = position.z;
		// With x, y and z left at zero, a w of 1 makes the identity rotation.
		vd.rotation_w = 1f;
		vd.currentFuel = fuelAmount;
		defaultVehicles.Add(vd);
		return vd;
	}

	// A vehicle model of the dealer's catalogue; its prefab is registered at its resources path.
	public static FarmCar Car(string name, FarmVehicle.FarmVehicleTypes type, int fuelTank, int price, int power)
	{
		// Car makes only the asset. The prefab exists only once VehiclePrefab has been called with
		// this asset.
		FarmCar car = Asset<FarmCar>(name);
		car.vehicleName = name;
		car.vehicleType = type;
		car.resourcesPath = "Vehicles/" + name;
		car.fuel = fuelTank;
		car.coinPrice = price;
		car.power = power;
		store.Add(car);
		return car;
	}

	public static GameObject MapIcon(string name)
	{
		// All six markers and the icon child sit under Container, while Rotator hangs directly off
		// the icon. PlaceIcon clears the two field-to-buy markers on every icon that is not a
		// field.
		GameObject icon = Child(prefabs, name);
		MapIconPoint point = icon.AddComponent<MapIconPoint>();
		point.container = Child(icon, "Container");
		point.markerActive = Child(point.container, "Active");
		point.markerInactive = Child(point.container, "Inactive");
		point.markerVehicle = Child(point.container, "Vehicle");
		point.markerTool = Child(point.container, "Tool");
		point.markerActiveFieldToBuy = Child(point.container, "ActiveToBuy");
		point.markerInactiveFieldToBuy = Child(point.container, "InactiveToBuy");
		point.iconContainer = Child(point.container, "Icon");
		point.rotator = Child(icon, "Rotator").transform;
		return icon;
	}

	// ---- assets ----

	static void BuildAssets()
	{
		wheat = Product<FarmProduct>("Wheat", "kg", 400, 1);
		corn = Product<FarmProduct>("Corn", "kg", 500, 1);
		grass = Product<FarmProduct>("Grass", "kg", 100, 1);
		hay = Product<FarmProduct>("Hay", "kg", 150, 1);
		straw = Product<FarmProduct>("Straw", "kg", 120, 1);
		fuel = Product<FarmProduct>("Fuel", "l", 2, 1);
		// Only fuel is flagged as vehicle fuel.
		fuel.isVehicleFuel = true;
		wheatSeed = Product<FarmProduct>("WheatSeed", "kg", 3, 1);
		cornSeed = Product<FarmProduct>("CornSeed", "kg", 3, 1);
		grassSeed = Product<FarmProduct>("GrassSeed", "kg", 2, 1);
		fertilizer = Product<FarmProduct>("Manure", "kg", 2, 1);
		milk = Product<FarmProduct>("Milk", "l", 2, 1);
		// The cow is a FarmAnimal, so it goes through the same product path with an empty unit and
		// a price of 1000.
		cow = Product<FarmAnimal>("Cow", "", 1000, 1);

		// Capacities: 100000 for the silo and the barn, 10000 for the fuel tank and the cowshed.
		silo = Building<FarmBuilding>("Silo", FarmBuilding.buildingTypes.SILO, 100000, wheat, corn);
		barn = Building<FarmBuilding>("Barn", FarmBuilding.buildingTypes.STORE_HOUSE, 100000, wheatSeed, cornSeed, grassSeed, fertilizer, hay, straw, grass, milk);
		fuelTank = Building<FarmBuilding>("FuelTank", FarmBuilding.buildingTypes.FUEL_CONTAINER, 10000, fuel);
		cowshed = Building<CowShedBuilding>("Cowshed", FarmBuilding.buildingTypes.COWSHED, 10000, cow);
		// The starting stock comes after the buildings because each entry holds a building and a
		// product.
		Stock(silo, wheat, 2000);
		Stock(barn, wheatSeed, 1000);
		Stock(barn, fertilizer, 1000);
		Stock(fuelTank, fuel, 1000);

		// This must come before VehiclePrefab and ToolObject, which both take this prefab's
		// transform as their map icon.
		vehicleIconPrefab = MapIcon("VehicleIcon");
		playerPrefab = BuildPlayerPrefab();
		// The 200 litre tank matches the 200 litres given to the default tractor below.
		tractorAsset = Car("Tractor", FarmVehicle.FarmVehicleTypes.Tractor, 200, 20000, 200);
		tractorPrefab = VehiclePrefab(tractorAsset);
		// The starting tractor stands at x = 10 on the ground.
		DefaultVehicle(tractorAsset, new Vector3(10f, 0f, 0f), 200);
		// The part hooks run after the core assets because they use its products, buildings and
		// prefabs. ScreenAssets runs last because it walks store and buildings as the earlier
		// steps left them.
		FieldAssets();
		VehicleAssets();
		TradeAssets();
		ScreenAssets();
	}

	static GameObject BuildPlayerPrefab()
	{
		GameObject go = Child(prefabs, "Player");
		// The "Player" tag is set on the root.
		go.tag = "Player";
		go.AddComponent<NetworkIdentity>();
		go.AddComponent<NetworkTransform>();
		go.AddComponent<Rigidbody>();
		go.AddComponent<CharacterController>();
		// Player is added after the movement components and before MgNetworkPlayer.
		go.AddComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>();
		Player player = go.AddComponent<Player>();
		go.AddComponent<MgNetworkPlayer>();
		player.model = Child(go, "Model");
		player.playerAnimator = player.model.AddComponent<Animator>();
		player.driverHands = Child(go, "Hands");
		player.driverHands.AddComponent<Animator>();
		player.AITrigger = Child(go, "AITrigger").AddComponent<SphereCollider>();
		player.AITriggerFar = Child(go, "AITriggerFar").AddComponent<SphereCollider>();
		GameObject cam = Child(go, "Camera");
		cam.tag = "MainCamera";
		player.playerCamera = cam.AddComponent<Camera>();
		player._cameraFollow = cam.AddComponent<CameraFollow>();
		// The player's camera is inactive in the prefab.
		cam.SetActive(false);
		return go;
	}

	public static GameObject VehiclePrefab(FarmVehicle asset)
	{
		// The prefab object takes the vehicle name and is registered under the asset's
		// resourcesPath.
		GameObject go = Child(prefabs, asset.vehicleName);
		go.AddComponent<NetworkIdentity>();
		go.AddComponent<Rigidbody>();
		go.AddComponent<EVP.VehicleController>();
		go.AddComponent<CarUserControl>();
		Vehicle v = go.AddComponent<Vehicle>();
		v.vehicleObject = asset;
		v.mapIcon = vehicleIconPrefab.transform;
		v.seatPosition = Child(go, "Seat").transform;
		v.exitPoint = Child(go, "Exit").transform;
		// The exit point is 2 m along the vehicle's local negative x axis.
		v.exitPoint.localPosition = new Vector3(-2f, 0f, 0f);
		v.cameraPoints = new CameraPoint[] { Child(go, "CameraPoint").AddComponent<CameraPoint>() };
		GameObject col = Child(go, "Body");
		col.tag = "Vehicle";
		// The "Vehicle" tag sits on the Body trigger child, not on the root.
		col.AddComponent<BoxCollider>().isTrigger = true;
		GameObject box = Child(go, "Checkbox");
		box.AddComponent<BoxCollider>().isTrigger = true;
		box.AddComponent<Checkbox>();
		v.checkboxes = go.AddComponent<Checkboxes>();
		// fuelTank must exist before any call to VehiclePrefab, or this stores null.
		v.fuelContainer = fuelTank;
		Resources.Register(asset.resourcesPath, go);
		return go;
	}

	// ---- scene ----

	static void BuildScene()
	{
		// Each manager below follows the same pattern: built inactive, components added, then
		// activated.
		GameObject errors = Inactive("ErrorEventsManager");
		errors.AddComponent<ErrorEventsManager>();
		errors.AddComponent<AnalyticsLogError>();
		errors.SetActive(true);
		Inactive("EventsManager").AddComponent<EventsManager>().gameObject.SetActive(true);
		GameObject menu = Inactive("MenuCanvas");
		menu.AddComponent<UIMenu>();
		menu.AddComponent<UIMenuPanels>().panels = new GameObject[] { Child(menu, "MainPanel") };
		// The menu's only panel starts hidden while the menu object itself is active.
		menu.transform.GetChild(0).gameObject.SetActive(false);
		menu.SetActive(true);

		MGPaymentSystem.MGStore catalogue = new MGPaymentSystem.MGStore();
		// A snapshot of the store as it is now; assets added to store later do not reach this
		// catalogue.
		catalogue.inappsInternal = store.ToArray();
		GameObject pay = Inactive("MGPaymentSystem");
		pay.AddComponent<MGPaymentSystem>().store = catalogue;
		pay.SetActive(true);

		GameObject gc = Inactive("GameController");
		GameController controller = gc.AddComponent<GameController>();
		SaveData save = gc.AddComponent<SaveData>();
		save.player.position_y = 0f;
		// SetField is used here because the field is private. The GameController object is still
		// inactive, so SaveData's Awake runs only after this data is in place.
		SetField(save, "resources", startStock.ToArray());
		SetField(save, "defaultVehicles", defaultVehicles.ToArray());
		controller.economy = gc.AddComponent<FarmEconomy>();
		controller.delayedBuy = gc.AddComponent<DelayedBuy>();
		controller.delayedSell = gc.AddComponent<DelayedSell>();
		// The events are an empty NoEvent asset followed by wheatEvent.
		controller.events = new FarmEvent[] { Asset<FarmEvent>("NoEvent"), wheatEvent };
		controller.store = catalogue;
		controller.buildingsList = Asset<BuildingList>("Buildings");
		controller.buildingsList.buildings = buildings.ToArray();
		// The controller is activated only after its economy, delayed buy and sell, events, store
		// and building list are all set.
		gc.SetActive(true);

		Inactive("VehiclesManager").AddComponent<VehiclesManager>().gameObject.SetActive(true);
		Inactive("DayCycle").AddComponent<DayCycle>().gameObject.SetActive(true);
		Inactive("Fields").AddComponent<Fields>().gameObject.SetActive(true);
		Inactive("Plants").AddComponent<Plants>().gameObject.SetActive(true);

		GameObject net = Inactive("NetworkManager");
		MgNetworkManager manager = net.AddComponent<MgNetworkManager>();
		manager.playerPrefab = playerPrefab;
		// The network manager gets its own copy of the buildings array.
		manager.buildings = buildings.ToArray();
		net.SetActive(true);

		// The HUD must exist before the part hooks run. ScreenScene reaches it through
		// UIControl.GetInstance(), and NetworkScene through GameObject.Find("UI").
		BuildHud();

		// FieldScene looks up the Plants and Fields objects activated above.
		FieldScene();
		VehicleScene();
		TradeScene();
		NetworkScene();
		ScreenScene();
	}

	public static Text UIText(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		// The RectTransform is added before the Text component.
		go.AddComponent<RectTransform>();
		return go.AddComponent<Text>();
	}

	public static UIFill Fill(GameObject parent, string name)
	{
		UIFill fill = Child(parent, name).AddComponent<UIFill>();
		// The Image goes on the same object as the UIFill.
		fill.image = fill.gameObject.AddComponent<Image>();
		return fill;
	}

	static CurveSliderButton Slider(GameObject parent, string name, string axis)
	{
		GameObject go = Child(parent, name);
		CurveSliderButton button = go.AddComponent<CurveSliderButton>();
		button.slider = go.AddComponent<Slider>();
		// The maximum stays at Slider's default of 1, so the control runs from -1 to 1 with 0 in
		// the middle.
		button.slider.minValue = -1f;
		button.axisName = axis;
		return button;
	}

	// The in-game HUD: the walk and driving controls, coins, fuel and cargo, and its dialogs.
	static void BuildHud()
	{
		GameObject ui = Inactive("UI");
		ui.AddComponent<RectTransform>();
		UIControl control = ui.AddComponent<UIControl>();
		control.walkContent = Child(ui, "Walk");
		control.drivingContent = Child(ui, "Driving");
		control.raiseButton = Child(control.drivingContent, "Raise");
		control.goDownButton = Child(control.drivingContent, "GoDown");
		control.aiButton = Child(control.drivingContent, "AI");
		control.fuel = Child(control.drivingContent, "Fuel");
		control.uFillFuel = Fill(control.fuel, "FuelBar");
		control.capacity = Child(control.drivingContent, "Capacity");
		control.uFillcapacity = Fill(control.capacity, "CapacityBar");
		control.capacityImage = Child(control.capacity, "Icon").AddComponent<Image>();
		control.capacityQuantity = UIText(control.capacity, "Quantity");
		// The container is the text's own object, not a separate wrapper.
		control.capacityQuantityContainer = control.capacityQuantity.gameObject;
		control.loadAmount = UIText(control.capacity, "Load");
		control.cargoButton = Child(control.capacity, "CargoButton").AddComponent<Button>();
		// The cargo button is wired in code, where a scene file would hold the click listener.
		control.cargoButton.onClick.AddListener(control.ToogleShowCargo);
		control.invItemContainer = Child(control.capacity, "Items").AddComponent<RectTransform>();
		// The height container and the item container are the same RectTransform.
		control.heightContainer = control.invItemContainer;
		control.anim = control.capacity.AddComponent<Animator>();
		control.speedSlider = Slider(control.drivingContent, "Speed", "Vertical");
		control.turnSlider = Slider(control.drivingContent, "Turn", "Horizontal");
		UICoinUpdate coins = Child(ui, "CoinBox").AddComponent<UICoinUpdate>();
		coins.coinValue = UIText(coins.gameObject, "Coins");
		// The UI is activated only after every control reference above has been set.
		ui.SetActive(true);
		GameObject notices = Inactive("MGNotifications");
		// The notice text is a child of the HUD, not of the MGNotifications object.
		notices.AddComponent<MGNotifications>().popup = UIText(ui, "Notice");
		notices.SetActive(true);

		GameObject noFuel = Inactive("NoFuel");
		UIFuelPopup fuelPopup = noFuel.AddComponent<UIFuelPopup>();
		fuelPopup.fuel = fuel;
		fuelPopup.content = Child(noFuel, "Content");
		fuelPopup.price = UIText(fuelPopup.content, "Price");
		noFuel.SetActive(true);

		GameObject dialog = Inactive("TwoChoiceDialog");
		// The dialog is also kept in the static choiceDialog, so other code can reach it.
		UITwoChoiceDialog choice = choiceDialog = dialog.AddComponent<UITwoChoiceDialog>();
		choice.mainText = UIText(dialog, "Text");
		choice.confirmButtonText = UIText(dialog, "Confirm");
		choice.declineButtonText = UIText(dialog, "Decline");
		dialog.SetActive(true);
	}
}
