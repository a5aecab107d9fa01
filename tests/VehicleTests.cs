/*
 * Plays vehicle gameplay through a running game: entering and leaving, steering, fuel, hitching
 * tools, the field assistant, the dealer and the map reset. Each test calls Start first, then
 * drives the scene by invoking HUD buttons by path, setting the virtual input axes and sending
 * trigger messages by hand instead of waiting for physics contacts. Engine.RunFrame, RunFrames and
 * RunSeconds advance time between steps, so an assert only sees what the game did in the time
 * given. Coin amounts are traced from a new game's balance of 10000.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class VehicleTests : GameTest, System.IDisposable
{
	/// <summary>
	/// Set by Start; player is the singleton and tractor is the first entry of the vehicle list
	/// after the new game begins.
	/// </summary>
	Player player;
	Vehicle tractor;

	// The virtual axes are static: released after each test.
	void System.IDisposable.Dispose()
	{
		Pedal(0f);
		CrossPlatformInputManager.VirtualAxisReference("Horizontal").Update(0f);
		// An explicit interface implementation can't be called by its simple name, so this call
		// reaches another accessible Dispose member rather than recursing into itself.
		Dispose();
	}

	// A new game with the tutorials switched off in the settings, a second after it started.
	void Start()
	{
		GameSettings.GetInstance().SetTutorialState((int)TutorialActive.TutorialState.OFF);
		StartNewGame();
		// Two frames pass before the singletons and the vehicle list are read.
		Engine.RunFrames(2);
		player = Player.GetInstance();
		tractor = VehiclesManager.GetInstance().vehicles[0];
	}

	static Transform Hud(string path)
	{
		// Transform.Find takes a slash-separated path below the HUD root and returns null when
		// nothing matches, so a wrong path surfaces as a NullReferenceException in the caller.
		return UIControl.GetInstance().transform.Find(path);
	}

	static void Press(string path)
	{
		// Invoking onClick calls the listeners directly, without the event system, so it fires
		// even if the button is hidden or not interactable.
		Hud(path).GetComponent<Button>().onClick.Invoke();
	}

	static bool Shown(string path)
	{
		// activeInHierarchy is false when any parent is inactive, so a child such as
		// Driving/ToolOnOff/On reads as hidden whenever Driving is.
		return Hud(path).gameObject.activeInHierarchy;
	}

	static bool Open(Component popup)
	{
		// A popup counts as open by its Animator's "Open" flag, not by whether its object is
		// active.
		return popup.GetComponent<Animator>().GetBool("Open");
	}

	static int Coins()
	{
		return MGPaymentSystem.getInstance().getCoins();
	}

	static bool Noticed(MGNotifications.NotificationTypes type)
	{
		// True if any notification of this type is in the list, whenever it was added during the
		// test.
		return MGNotifications.GetInstance().notifications.Exists(n => n.type == type);
	}

	static void Pedal(float value)
	{
		// 1 is full throttle and 0 releases it; the same axis moves the walking player once out of
		// a vehicle.
		CrossPlatformInputManager.VirtualAxisReference("Vertical").Update(value);
	}

	// The player walks up to the vehicle (the contact's trigger message) and presses ENTER.
	void Enter(Vehicle v)
	{
		// The trigger is aimed at the vehicle's Body collider, and DontRequireReceiver keeps the
		// call from failing if nothing handles it.
		player.gameObject.SendMessage("OnTriggerEnter", v.transform.Find("Body").GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		Press("EnterButton/Body");
		Engine.RunFrame();
	}

	static T Buy<T>(FarmVehicle asset) where T : FarmEquipment
	{
		VehiclesManager.GetInstance().Add(asset);
		// Relies on Add appending to allEquipment; if the last entry isn't a T the cast throws
		// InvalidCastException.
		return (T)VehiclesManager.GetInstance().allEquipment.Last();
	}

	// The vehicle is driven with its hitch onto the tool's, in line with it.
	static void DriveInto(Vehicle v, FieldTool tool)
	{
		// The connection is the one matching the tool's slot type, so a header and a plough may
		// use different points on the vehicle.
		VehicleConnection c = v.GetConnection(tool.slotType);
		tool.transform.position = c.transform.position;
		tool.transform.rotation = v.transform.rotation;
		Collider hitch = tool.transform.Find("Hitch").GetComponent<Collider>();
		// The contact is reported to both sides, connection first and then hitch, as physics would
		// report it to each collider.
		c.SendMessage("OnTriggerEnter", hitch, SendMessageOptions.DontRequireReceiver);
		hitch.SendMessage("OnTriggerEnter", c.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		// One frame lets the hitch be processed before the caller asserts on it.
		Engine.RunFrame();
	}

	static void Touch(Component a, Component b, string message)
	{
		// Sends the same message both ways; used with both OnTriggerEnter and OnTriggerExit.
		a.SendMessage(message, b.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		b.SendMessage(message, a.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
	}

	[Fact]
	public void EnterSwitchCameraAndLeaveFromTheHud()
	{
		Start();
		Vehicle pickup = Buy<Vehicle>(World.pickupAsset);
		// The bought pickup gets two frames before the tractor is entered, so it is in place for
		// the vehicle switch below.
		Engine.RunFrames(2);
		Enter(tractor);
		Assert.True(player.inVehicle);
		Assert.True(tractor.hasAuthority);
		Assert.True(tractor.GetComponent<CarUserControl>().isCurrent);
		Assert.True(Shown("Driving"));
		Assert.False(Shown("Walk"));
		Assert.Same(tractor.cameraPoints[0].transform, player._cameraFollow.target);

		Press("Driving/CameraChangeButton/Body");
		Assert.Same(tractor.cameraPoints[1].transform, player._cameraFollow.target);
		Assert.True(player._cameraFollow.isStatic);

		// ChangeButton moves the player into the other owned vehicle, here the pickup, and seats
		// them under its seatPosition.
		Press("Driving/ChangeButton/Body");
		Engine.RunFrames(2);
		Assert.Same(pickup, player.currentVehicle);
		Assert.True(pickup.GetComponent<CarUserControl>().isCurrent);
		Assert.False(tractor.GetComponent<CarUserControl>().isCurrent);
		Assert.Same(pickup.seatPosition, player.transform.parent);

		Press("Driving/ExitButton/Body");
		Engine.RunFrame();
		Assert.False(player.inVehicle);
		Assert.Null(player.transform.parent);
		Assert.False(pickup.GetComponent<CarUserControl>().isCurrent);
		Assert.True(Shown("Walk"));
		Assert.False(Shown("Driving"));
		Vector3 exit = player.transform.position;
		// After leaving, the vertical axis walks the player: in one second the player moves about
		// 5 units, and the assert rounds to one decimal place, so 4.96 would still pass; the
		// vacated pickup must keep a throttle input of 0.
		Pedal(1f);
		Engine.RunSeconds(1f);
		Assert.Equal(5f, Vector3.Distance(exit, player.transform.position), 1);
		Assert.Equal(0f, pickup.GetComponent<EVP.VehicleController>().throttleInput);
	}

	[Fact]
	public void ArrowsOrSlidersAsChosenDriveTheVehicle()
	{
		Start();
		GameSettings.GetInstance().SetSteeringType((int)GameSteeringType.SteeringType.ARROWS);
		Enter(tractor);
		Assert.True(Shown("Driving/DrivingType/Arrows"));
		Assert.False(Shown("Driving/DrivingType/Sliders"));
		UIArrowsSteering throttle = Hud("Driving/DrivingType/Arrows/THROTTLE").GetComponent<UIArrowsSteering>();
		UIArrowsSteering left = Hud("Driving/DrivingType/Arrows/ARROW_LEFT").GetComponent<UIArrowsSteering>();
		// The left arrow's input is set to 1 before it is pressed; the asserts expect this to
		// appear as a steer input of -1.
		left.input = 1f;
		throttle.OnPointerDown(new PointerEventData(null));
		left.OnPointerDown(new PointerEventData(null));
		Engine.RunSeconds(2f);
		EVP.VehicleController car = tractor.GetComponent<EVP.VehicleController>();
		Assert.Equal(1f, car.throttleInput);
		Assert.Equal(-1f, car.steerInput);
		Assert.True(car.speed > 5f);
		Assert.True(Vector3.Distance(new Vector3(10f, 0f, 0f), tractor.transform.position) > 5f);
		// eulerAngles.y lies in 0 to 360, so a value above 180 means the heading has turned the
		// negative way.
		Assert.True(tractor.transform.eulerAngles.y > 180f);
		// The camera follows behind the vehicle.
		Vector3 behind = tractor.transform.position - player.playerCamera.transform.position;
		// The vector from camera to vehicle must reach more than 2 units along the vehicle's
		// forward axis, placing the camera behind it.
		Assert.True(Vector3.Dot(behind, tractor.transform.forward) > 2f);
		throttle.OnPointerUp(new PointerEventData(null));
		left.OnPointerUp(new PointerEventData(null));
		Engine.RunFrame();
		Assert.Equal(0f, car.throttleInput);
		Assert.Equal(0f, car.steerInput);
		// Pressed again, the throttle ramps up again from the start.
		throttle.OnPointerDown(new PointerEventData(null));
		Engine.RunFrame();
		Assert.True(car.throttleInput < 0.5f);
		throttle.OnPointerUp(new PointerEventData(null));

		// No frame is run before the check, so switching the steering type has to show the slider
		// HUD at once.
		GameSettings.GetInstance().SetSteeringType((int)GameSteeringType.SteeringType.SLIDERS);
		Assert.True(Shown("Driving/DrivingType/Sliders"));
		UIControl.GetInstance().speedSlider.slider.value = 0.5f;
		Engine.RunFrame();
		// The slider value passes straight through as throttle: 0.5 on the slider gives 0.5
		// throttle input.
		Assert.Equal(0.5f, car.throttleInput);
	}

	[Fact]
	public void FuelIsBurntWhileDrivingAndTheEmptyTankPopupRefillsForCoins()
	{
		Start();
		Enter(tractor);
		tractor.NetworkcurrentFuel = 42;
		Pedal(1f);
		Engine.RunSeconds(61f);
		// Sixty-one seconds of driving burn 2 units, 42 down to 40.
		Assert.Equal(40, tractor.currentFuel);
		Assert.True(Noticed(MGNotifications.NotificationTypes.LOW_FUEL));
		// 40 units fill the gauge to 0.2, which fits the 200-unit full tank set by the refill
		// below: 40 / 200 = 0.2.
		Assert.Equal(0.2f, UIControl.GetInstance().uFillFuel.image.fillAmount, 3);
		Pedal(0f);
		Engine.RunSeconds(30f);
		// With the pedal released, thirty seconds burn nothing.
		Assert.Equal(40, tractor.currentFuel);

		tractor.NetworkcurrentFuel = 1;
		Pedal(1f);
		Engine.RunSeconds(30f);
		UIFuelPopup popup = UIFuelPopup.GetInstance();
		Assert.Equal(0, tractor.currentFuel);
		Assert.True(Open(popup));
		Assert.Equal("1200", popup.price.text);
		popup.BuyFuel();
		// The refill costs the 1200 shown on the popup: 10000 - 1200 = 8800, and it fills the tank
		// to 200.
		Assert.Equal(8800, Coins());
		Assert.Equal(200, tractor.currentFuel);
		Assert.False(Open(popup));
		Assert.True(tractor.isActive);
	}

	[Fact]
	public void TheFarmTankRefuelsAStoppedVehicleAndThePumpSellsFuelPerUnit()
	{
		Start();
		Enter(tractor);
		Pedal(1f);
		// The tractor is still under throttle when it reaches the station, so the farm tank must
		// leave its fuel at 150.
		Engine.RunSeconds(3f);
		tractor.NetworkcurrentFuel = 150;
		Component checkbox = tractor.transform.Find("Checkbox");
		Touch(checkbox, World.fuelStation, "OnTriggerEnter");
		Engine.RunSeconds(5f);
		Assert.Equal(150, tractor.currentFuel);
		Touch(checkbox, World.fuelStation, "OnTriggerExit");

		Pedal(0f);
		// Twenty seconds off the pedal let the tractor come to rest before it touches the station
		// again.
		Engine.RunSeconds(20f);
		Touch(checkbox, World.fuelStation, "OnTriggerEnter");
		Engine.RunSeconds(10f);
		Assert.True(Noticed(MGNotifications.NotificationTypes.REFUELING));
		Assert.Equal(200, tractor.currentFuel);
		// Refuelling 150 to 200 takes 50 units from the farm tank, leaving 950.
		Assert.Equal(950, World.fuelTank.GetProduct(World.fuel).amount);
		Touch(checkbox, World.fuelStation, "OnTriggerExit");

		tractor.NetworkcurrentFuel = 150;
		// Only 30 units are on hand, so the pump stops at 150 + 30 = 180, charges 30 times the
		// unit price and leaves none.
		World.fuel.amount = 30;
		Touch(checkbox, World.fuelPump, "OnTriggerEnter");
		Engine.RunSeconds(10f);
		Assert.Equal(180, tractor.currentFuel);
		Assert.Equal(10000 - 30 * World.fuel.coinPrice, Coins());
		Assert.Equal(0, World.fuel.amount);
	}

	[Fact]
	public void ToolIsHitchedRaisedLoweredSwitchedAndDetachedFromTheHud()
	{
		Start();
		Vehicle fieldTractor = Buy<Vehicle>(World.fieldTractorAsset);
		FieldTool plough = Buy<FieldTool>(World.plough);
		Engine.RunFrames(2);
		Enter(fieldTractor);
		DriveInto(fieldTractor, plough);
		Assert.Same(fieldTractor, plough.connectedVehicle);
		Assert.True(Shown("Driving/GoDownButton/Body"));
		Assert.True(Shown("Driving/Detach/Button"));
		Assert.True(Shown("Driving/ToolOnOff/On"));
		Engine.RunSeconds(1.5f);
		// After hitching, the tool settles raised at height 1 within 1.5 seconds.
		Assert.Equal(1f, fieldTractor.toolHeight);

		Press("Driving/GoDownButton/Body");
		Engine.RunSeconds(1.5f);
		Assert.Equal(0f, fieldTractor.toolHeight);
		Assert.True(Shown("Driving/RaiseButton/Body"));
		Press("Driving/RaiseButton/Body");
		Engine.RunSeconds(1.5f);
		Assert.Equal(1f, fieldTractor.toolHeight);

		// Switching the tool on also lowers it to height 0 and enables its lowered colliders.
		Press("Driving/ToolOnOff/On");
		Engine.RunSeconds(1.5f);
		Assert.True(plough.isActive);
		Assert.True(plough.collidersLowered[0].gameObject.activeSelf);
		Assert.Equal(0f, fieldTractor.toolHeight);
		Assert.True(Shown("Driving/ToolOnOff/Off"));
		Press("Driving/ToolOnOff/Off");
		Engine.RunSeconds(1.5f);
		Assert.False(plough.isActive);
		Assert.False(plough.collidersLowered[0].gameObject.activeSelf);

		Press("Driving/Detach/Button");
		Engine.RunSeconds(1.5f);
		Assert.Null(plough.connectedVehicle);
		Assert.Empty(fieldTractor.connectedChildren);
		Assert.False(Shown("Driving/Detach/Button"));
		// Not hitched again until the hitch has moved away from it.
		DriveInto(fieldTractor, plough);
		Assert.Null(plough.connectedVehicle);
	}

	[Fact]
	public void AToolTooHeavyForTheVehicleIsNotHitched()
	{
		Start();
		Vehicle fieldTractor = Buy<Vehicle>(World.fieldTractorAsset);
		FieldTool plough = Buy<FieldTool>(World.plough);
		// The asset is shared by every test, so its power requirement is set back in finally even
		// if a step throws.
		World.plough.powerNeeded = 400;
		try {
			Engine.RunSeconds(5f);
			Enter(fieldTractor);
			DriveInto(fieldTractor, plough);
		} finally {
			World.plough.powerNeeded = 100;
		}
		Assert.Null(plough.connectedVehicle);
		Assert.True(Noticed(MGNotifications.NotificationTypes.LOW_POWER));
	}

	[Fact]
	public void TheHeaderGoesOntoItsTrailerWhenDetachedAndBackOnTheHarvester()
	{
		Start();
		Vehicle harvester = Buy<Vehicle>(World.harvesterAsset);
		FieldTool header = Buy<FieldTool>(World.header);
		Engine.RunFrames(2);
		// A newly bought header starts out with a header trailer assigned.
		HeaderTrailer trailer = header.mCurrentHeaderTrailer;
		Assert.NotNull(trailer);
		Enter(harvester);
		DriveInto(harvester, header);
		Assert.Same(harvester, header.connectedVehicle);

		Press("Driving/Detach/Button");
		Engine.RunSeconds(1.5f);
		Assert.Null(header.connectedVehicle);
		// Detaching parks the header under the trailer's header position, shows the trailer, hides
		// the header's tool colliders and resets their rotation.
		Assert.Same(trailer.headerPosition, header.transform.parent);
		Assert.True(trailer.gameObject.activeSelf);
		Assert.False(header.toolColliders.activeSelf);
		Assert.Equal(Quaternion.identity, header.toolColliders.transform.localRotation);

		// The harvester moves 5 units along z and two frames pass, so its hitch has left the
		// header's before the re-hitch that the earlier test shows is otherwise refused.
		harvester.transform.position += new Vector3(0f, 0f, 5f);
		Engine.RunFrames(2);
		DriveInto(harvester, header);
		Assert.Same(harvester, header.connectedVehicle);
		Assert.Null(header.transform.parent);
		Assert.False(trailer.gameObject.activeSelf);
		Assert.True(header.toolColliders.activeSelf);
	}

	// A field tractor with a plough on the field, the assistant started from the HUD.
	Vehicle StartAssistant()
	{
		Vehicle fieldTractor = Buy<Vehicle>(World.fieldTractorAsset);
		FieldTool plough = Buy<FieldTool>(World.plough);
		Engine.RunFrames(2);
		Enter(fieldTractor);
		DriveInto(fieldTractor, plough);
		// The assistant button stays hidden until the vehicle reports being on the field.
		Assert.False(Shown("Driving/AI/Button"));
		fieldTractor.SendMessage("OnTriggerEnter", World.field.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		Assert.True(Shown("Driving/AI/Button"));
		Press("Driving/AI/Button");
		return fieldTractor;
	}

	[Fact]
	public void TheAssistantWorksTheFieldForTwentyCoinsEveryTenSecondsUntilTheyRunOut()
	{
		Start();
		Vehicle fieldTractor = StartAssistant();
		Assert.True(fieldTractor.isAIController);
		Assert.True(fieldTractor.GetComponent<CarUserControl>().GetIsAiControlled());
		Assert.Same(World.field, fieldTractor.activeField);
		Assert.True(Shown("Driving/AI/Button/Stop"));
		Vector3 start = fieldTractor.transform.position;
		Engine.RunSeconds(20.5f);
		// 20.5 seconds cover two charges of 20: 10000 - 40.
		Assert.Equal(10000 - 40, Coins());
		Assert.NotEqual(start, fieldTractor.transform.position);

		// addCoins takes the difference, which is negative here, to set the balance to exactly 30.
		MGPaymentSystem.getInstance().addCoins(30 - Coins());
		Engine.RunSeconds(20f);
		// One more charge takes 30 to 10; with 10 left, below the 20 needed, the assistant stops,
		// posts AI_NOMONEY and switches its HUD toggle off.
		Assert.Equal(10, Coins());
		Assert.False(fieldTractor.isAIController);
		Assert.True(Noticed(MGNotifications.NotificationTypes.AI_NOMONEY));
		Assert.False(Object.FindObjectOfType<UIVehicleAI>().isOn);
		Assert.False(Shown("Driving/AI/Button/Stop"));
	}

	[Fact]
	public void TheAssistantDoesNotStartWithFewerThanTwentyCoins()
	{
		Start();
		MGPaymentSystem.getInstance().addCoins(15 - Coins());
		Vehicle fieldTractor = StartAssistant();
		Engine.RunSeconds(10.5f);
		Assert.False(fieldTractor.isAIController);
		Assert.False(fieldTractor.GetComponent<CarUserControl>().GetIsAiControlled());
		// With 15 coins the assistant never runs, so the balance stays untouched at 15.
		Assert.Equal(15, Coins());
		Assert.True(Noticed(MGNotifications.NotificationTypes.AI_NOMONEY));
	}

	[Fact]
	public void AnAssistantOutOfFuelTanksUpFromTheFarmWithAutoFuelElseStops()
	{
		Start();
		Vehicle fieldTractor = StartAssistant();
		fieldTractor.NetworkcurrentFuel = 1;
		// One unit runs out within 30.5 seconds; at 0 the assistant stops and the fuel popup
		// opens.
		Engine.RunSeconds(30.5f);
		Assert.Equal(0, fieldTractor.currentFuel);
		Assert.False(fieldTractor.isAIController);
		Assert.True(Noticed(MGNotifications.NotificationTypes.AI_NOFUEL));
		Assert.True(Open(UIFuelPopup.GetInstance()));

		int coins = Coins();
		FarmBuildingUpgrade.GetUpgrade("AIAutoFuel").Buy();
		// The auto-fuel upgrade costs 5000 coins.
		Assert.Equal(coins - 5000, Coins());
		Press("Driving/AI/Button");
		fieldTractor.NetworkcurrentFuel = 2;
		Engine.RunSeconds(60f);
		Assert.Equal(1, fieldTractor.currentFuel);
		// Starting from 2 units, 60 seconds end with 1 in the tank and exactly one unit taken from
		// the farm tank, 1000 down to 999, with the assistant still running.
		Assert.Equal(999, World.fuelTank.GetProduct(World.fuel).amount);
		Assert.True(fieldTractor.isAIController);
	}

	[Fact]
	public void TheDealerSellsIntoTheGarageBuysBackAndTellsWhenTheGarageIsFull()
	{
		Start();
		VehicleDealer dealer = World.dealer;
		// The player touching the garage mark opens the dealer.
		GameObject.Find("Garage/GarageMark").SendMessage("OnTriggerEnter", Player.GetInstance().GetComponent<Collider>());
		Assert.True(dealer.gameObject.activeSelf);
		DealerCarBox box = dealer.transform.Find("Pickup").GetComponent<DealerCarBox>();
		box.Buy();
		Assert.True(Open(dealer.buyConfirm));
		Assert.Equal("Pickup ?", dealer.buyConfirm.vehicleName.text);
		dealer.buyConfirm.Buy();
		Engine.RunFrame();
		// The pickup costs 8000: 10000 - 8000 = 2000, and it is placed on the first garage spot.
		Assert.Equal(2000, Coins());
		Assert.Equal(1, World.pickupAsset.quantity);
		Vehicle pickup = VehiclesManager.GetInstance().vehicles.Last();
		Assert.Same(World.pickupAsset, pickup.vehicleObject);
		Assert.Equal(World.garageSpots[0].transform.position, pickup.transform.position);

		MGPaymentSystem.getInstance().addCoins(10000);
		box.Buy();
		dealer.buyConfirm.Buy();
		Engine.RunFrame();
		// With the tractor and two pickups the garage is full, so a third purchase opens the full
		// popup instead of the confirmation.
		box.Buy();
		Assert.True(Open(dealer.fullPopup));
		Assert.False(Open(dealer.buyConfirm));
		Assert.Equal(3, VehiclesManager.GetInstance().vehicles.Count);

		box.Sell();
		Assert.True(Open(dealer.sellConfirm));
		dealer.sellConfirm.Sell();
		Engine.RunFrame();
		// A second pickup brings 12000 down to 4000, and selling one pays 6800.
		Assert.Equal(4000 + 6800, Coins());
		Assert.Equal(1, World.pickupAsset.quantity);
		Assert.Equal(2, VehiclesManager.GetInstance().vehicles.Count);
		Assert.False(Open(dealer.sellConfirm));

		// With none of the model left, a sale pays nothing.
		for (int i = 0; i < 2; i++) {
			box.Sell();
			dealer.sellConfirm.Sell();
		}
		// Of the two loop sales only the first pays, taking the count from 1 to 0; the second
		// finds none left.
		Assert.Equal(4000 + 2 * 6800, Coins());
		Assert.Equal(0, World.pickupAsset.quantity);
	}

	[Fact]
	public void TheMapResetsAVehicleToTheGarageAndThePlayerToTheFarm()
	{
		Start();
		Enter(tractor);
		Pedal(1f);
		Engine.RunSeconds(5f);
		Pedal(0f);
		// No frame runs after leaving the tractor, so the map is opened right away.
		Press("Driving/ExitButton/Body");
		UIMap map = Object.FindObjectOfType<UIMap>();
		map.OpenCloseMap();
		Engine.RunFrame();
		// The map row for the tractor is found through its icon's vehicle.
		MapItemVehicle row = Object.FindObjectsOfType<MapItemVehicle>().First(r => r.iconPoint.vehicle == tractor);
		row.resetButton.onClick.Invoke();
		// The reset moves the vehicle at once to the first garage spot and asks for confirmation
		// naming it.
		Assert.Equal(World.garageSpots[0].transform.position, tractor.transform.position);
		Assert.True(Open(World.garage.confirmPopup));
		Assert.Equal("Tractor", World.garage.confirmPopup.vehicleName.text);
		map.OpenCloseMap();

		Enter(tractor);
		Object.FindObjectOfType<MapItemPlayer>().resetButton.onClick.Invoke();
		Assert.False(player.inVehicle);
		Assert.False(tractor.GetComponent<CarUserControl>().isCurrent);
		// Resetting the player takes them out of the vehicle and to a fixed position on the farm.
		Assert.Equal(new Vector3(-535.02f, 1671.95f, -1008.26f), player.transform.position);
		Assert.True(Shown("Walk"));
	}

	[Fact]
	public void AResetIntoAFullGarageShowsTheFullPopup()
	{
		Start();
		Buy<Vehicle>(World.pickupAsset);
		Buy<Vehicle>(World.pickupAsset);
		// Two pickups beside the tractor fill the garage; the tractor is moved off so that a reset
		// would move it.
		tractor.transform.position = new Vector3(50f, 0f, 50f);
		Engine.RunFrame();
		UIMap map = Object.FindObjectOfType<UIMap>();
		map.OpenCloseMap();
		Engine.RunFrame();
		Object.FindObjectsOfType<MapItemVehicle>().First(r => r.iconPoint.vehicle == tractor).resetButton.onClick.Invoke();
		Assert.True(Open(World.garage.fullPopup));
		Assert.False(Open(World.garage.confirmPopup));
		// A reset refused for a full garage leaves the vehicle where it was.
		Assert.Equal(new Vector3(50f, 0f, 50f), tractor.transform.position);
	}
}
