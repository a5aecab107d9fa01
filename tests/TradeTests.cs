/*
 * Tests trading between vehicles, farm buildings, shops and the map. Most facts start through
 * StartInTractor and then drive into named triggers with Drive and Leave, which send the trigger
 * messages both ways instead of waiting for physics. Popups are read through Box, which finds a
 * row by its product field, and pressed with Press, which also runs one frame. Shared assets such
 * as product weights or upgrade lists are changed through Change; Dispose undoes those changes
 * after each fact, so later tests see the assets as they were.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TradeTests : GameTest, System.IDisposable
{
	Vehicle tractor;
	/// <summary>
	/// The actions to undo build up here in the order Change adds them, and all of them run once at
	/// Dispose.
	/// </summary>
	System.Action undo = () => { };

	// The assets outlive a test's world: what a test changes in them is put back after it.
	void Change(System.Action change, System.Action back)
	{
		change();
		undo += back;
	}

	void System.IDisposable.Dispose()
	{
		// The asset changes are undone before GameTest's own Dispose runs.
		undo();
		Dispose();
	}

	// A new game with the player in the tractor.
	void StartInTractor()
	{
		StartNewGame();
		tractor = VehiclesManager.GetInstance().vehicles[0];
		// The player is first told it touches the tractor's Body collider, so EnterVehicle finds a
		// vehicle to enter.
		Player.GetInstance().gameObject.SendMessage("OnTriggerEnter", tractor.transform.Find("Body").GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		MgNetworkPlayer.GetInstance().EnterVehicle();
		Engine.RunFrame();
	}

	// The vehicle's checkbox and the trigger touch (or part), as the physics engine reports it to both.
	static void Touch(Component vehicle, Collider trigger, string message)
	{
		// The vehicle's Checkbox child is the collider that trigger areas react to. Receivers are
		// optional, because only one of the two sides may handle the message.
		Collider box = vehicle.transform.Find("Checkbox").GetComponent<Collider>();
		box.gameObject.SendMessage(message, trigger, SendMessageOptions.DontRequireReceiver);
		trigger.gameObject.SendMessage(message, box, SendMessageOptions.DontRequireReceiver);
	}

	void Drive(string trigger, float seconds)
	{
		Touch(tractor, GameObject.Find(trigger).GetComponent<Collider>(), "OnTriggerEnter");
		// The vehicle stays in the trigger for the given seconds; a transfer in progress runs for
		// that long.
		Engine.RunSeconds(seconds);
	}

	void Leave(string trigger)
	{
		Touch(tractor, GameObject.Find(trigger).GetComponent<Collider>(), "OnTriggerExit");
		Engine.RunFrame();
	}

	int Carried(FarmProduct p)
	{
		CargoProduct cp = tractor.GetCargo(p.path);
		// Cargo the vehicle does not carry comes back as a null entry, counted as 0.
		return cp.isNull ? 0 : cp.amount;
	}

	static int Coins()
	{
		return MGPaymentSystem.getInstance().getCoins();
	}

	static int Stock(FarmBuilding b, FarmProduct p)
	{
		return b.GetProduct(p).amount;
	}

	static T Box<T>(UIGenericBuy buy, UIGenericSell sell, FarmProduct p) where T : Component
	{
		// Buy rows are searched when buy is given, otherwise sell rows; passing both as null
		// throws.
		GameObject content = buy != null ? buy.content : sell.content;
		// Each row type has a public field named product, read by reflection. A row type without
		// it makes GetField return null and the test throw.
		return content.GetComponentsInChildren<T>().First(b => (FarmProduct)b.GetType().GetField("product").GetValue(b) == p);
	}

	static void Press(GameObject button)
	{
		button.GetComponent<Button>().onClick.Invoke();
		// One frame after the click lets the popup and cargo update before the test checks them.
		Engine.RunFrame();
	}

	// A plus or minus button held down, then let go: the release is a click too.
	static void Hold(System.Action down, System.Action up, Button button, float seconds)
	{
		down();
		Engine.RunSeconds(seconds);
		up();
		// The release-click is sent after up(), so the quantity is final when it lands.
		button.onClick.Invoke();
	}

	static bool Noticed(MGNotifications.NotificationTypes type)
	{
		return MGNotifications.GetInstance().notifications.Any(n => n.type == type);
	}

	[Fact]
	public void CargoUnloadsIntoBuildingsByTriggerAndPopupAndCowsIntoTheCowshed()
	{
		StartInTractor();
		tractor.AddCargo(World.hay, 600);
		// At the barn trigger the hay unloads by itself within 3 seconds.
		Drive("BarnTrigger", 3f);
		Assert.Equal(0, Carried(World.hay));
		Assert.Equal(600, Stock(World.barn, World.hay));
		Leave("BarnTrigger");

		tractor.AddCargo(World.wheat, 500);
		Drive("SiloTrigger", 0.5f);
		BuildingPopup popup = BuildingPopup.GetInstance();
		Assert.True(popup.GetComponent<Animator>().GetBool("Open"));
		ProductDealerBoxSell unload = Box<ProductDealerBoxSell>(null, popup.genericSell, World.wheat);
		Assert.True(unload.buttonTextUnload.activeSelf);
		// Unloading into the silo stores 500 more wheat (2000 to 2500) and pays nothing; coins
		// stay at 10000.
		Press(unload.button);
		Assert.Equal(0, Carried(World.wheat));
		Assert.Equal(2500, Stock(World.silo, World.wheat));
		Assert.Equal(10000, Coins());
		Leave("SiloTrigger");

		tractor.AddCargo(World.cow, 3);
		Drive("CowshedTrigger", 0.5f);
		Press(Box<ProductDealerBoxSell>(null, popup.genericSell, World.cow).button);
		Assert.Equal(3, Stock(World.cowshed, World.cow));
		Assert.Equal(0, Carried(World.cow));
	}

	[Fact]
	public void BuildingStockLoadsIntoTheVehicleByTriggerAndPopup()
	{
		StartInTractor();
		// On its own, the barn trigger loads all 1000 of the wheat seed kept there into an empty
		// vehicle.
		Drive("BarnTrigger", 4f);
		Assert.Equal(1000, Carried(World.wheatSeed));
		Assert.Equal(0, Stock(World.barn, World.wheatSeed));
		Leave("BarnTrigger");
		tractor.RemoveCargo(World.wheatSeed.path, 1000);

		Drive("SiloTrigger", 0.5f);
		ProductDealerBoxBuy load = Box<ProductDealerBoxBuy>(BuildingPopup.GetInstance().genericBuy, null, World.wheat);
		// The load row offers the silo's whole stock of 2000.
		Assert.Equal(2000, load.q);
		Press(load.button);
		Assert.Equal(2000, Carried(World.wheat));
		Assert.Equal(0, Stock(World.silo, World.wheat));
		BuildingPopup.GetInstance().ClosePopup();
		// Closing the popup deactivates its rows.
		Assert.False(load.isActiveAndEnabled);
	}

	[Fact]
	public void OnFootTheBuildingButtonOpensThePopupWithNothingToLoad()
	{
		StartInTractor();
		tractor.AddCargo(World.wheat, 500);
		Drive("SiloTrigger", 0.5f);
		BuildingPopup popup = BuildingPopup.GetInstance();
		popup.ClosePopup();
		// The exit button's Body child is what leaves the tractor; on foot, the building button is
		// the only way to open the popup.
		Press(UIControl.GetInstance().transform.Find("Driving/ExitButton/Body").gameObject);
		Press(popup.buildingButton);
		ProductDealerBoxBuy load = Box<ProductDealerBoxBuy>(popup.genericBuy, null, World.wheat);
		// On foot there is nothing to load into, so the quantity is 0 and the button is hidden.
		Assert.Equal(0, load.q);
		Assert.False(load.button.activeSelf);
		// The tractor's load changes while the popup is open.
		tractor.AddCargo(World.wheat, 100);
		// The quantity is worked out when the popup opens and does not follow cargo that changes
		// while it is open.
		Assert.Equal(0, load.q);
	}

	[Fact]
	public void CropsSellAtTheGrainBuyerAtItsPrice()
	{
		StartInTractor();
		tractor.AddCargo(World.wheat, 2000);
		int price = World.grainBuyer.GetSellProduct(World.wheat).GetSellPrice();
		// The grain buyer pays 200 for wheat, or 300 while the wheat event is on.
		Assert.Equal(GameController.getInstance().currentEvent == World.wheatEvent ? 300 : 200, price);
		Drive("GrainBuyerTrigger", 6f);
		Assert.Equal(0, Carried(World.wheat));
		// The price is per 1000 units: 2000 wheat at 200 gives 10000 + 400.
		Assert.Equal(10000 + price * 2000 / 1000, Coins());
		Assert.Equal(Coins().ToString(), Object.FindObjectOfType<UICoinUpdate>().coinValue.text);
	}

	// The shop's button opens its popup: buy with coins into the vehicle, sell the cargo for coins.
	void OpenShop()
	{
		Drive("SeedShopTrigger", 0.2f);
		// The shop trigger only shows the building button; pressing it opens the popup.
		Assert.True(BuildingPopup.GetInstance().buildingButton.activeSelf);
		Press(BuildingPopup.GetInstance().buildingButton);
	}

	[Fact]
	public void GoodsBoughtAtTheShopGoIntoTheVehicle()
	{
		StartInTractor();
		OpenShop();
		ProductDealerBoxBuy buy = Box<ProductDealerBoxBuy>(BuildingPopup.GetInstance().genericBuy, null, World.wheatSeed);
		Assert.True(buy.buttonTextBuy.activeSelf);
		// 3333 seed at 3 coins each costs 9999 of the 10000 coins, so the quantity is limited by
		// coins and 1 coin is left.
		Assert.Equal(3333, buy.q);
		Assert.Equal("9999", buy.price.text);
		Press(buy.button);
		Assert.Equal(3333, Carried(World.wheatSeed));
		Assert.Equal(1, Coins());
		// The purchase is saved at once, and the first slot's vehicles file exists on disk.
		Assert.True(File.Exists(Path.Combine(dataPath, "vehicles_1.mg")));
	}

	[Fact]
	public void HoldingPlusAtTheShopStopsAtWhatTheVehicleCarries()
	{
		Change(() => World.wheatSeed.weight = 2, () => World.wheatSeed.weight = 1);
		StartInTractor();
		OpenShop();
		ProductDealerBoxBuy buy = Box<ProductDealerBoxBuy>(BuildingPopup.GetInstance().genericBuy, null, World.wheatSeed);
		// With the seed's weight set to 2 the offer drops from 3333 to 2500, so here the vehicle
		// and not the coins sets the limit. Holding minus and then plus must come back to 2500 and
		// not go past it.
		Assert.Equal(2500, buy.q);
		Hold(buy.DecreaseDown, buy.DecreaseUp, buy.minus, 2f);
		Hold(buy.IncreaseDown, buy.IncreaseUp, buy.plus, 3f);
		Assert.Equal(2500, buy.q);
	}

	[Fact]
	public void CargoSellsAtTheShopForCoins()
	{
		StartInTractor();
		tractor.AddCargo(World.wheat, 100);
		OpenShop();
		ProductDealerBoxSell sell = Box<ProductDealerBoxSell>(null, BuildingPopup.GetInstance().genericSell, World.wheat);
		// A sell row shows the amount times the product's sellCoinPrice, and that sum is paid in
		// coins.
		Assert.Equal((100 * World.wheat.sellCoinPrice).ToString(), sell.price.text);
		Press(sell.button);
		Assert.Equal(0, Carried(World.wheat));
		Assert.Equal(10000 + 100 * World.wheat.sellCoinPrice, Coins());
	}

	[Fact]
	public void FarmBuysAtOneAndAHalfAndSellsAtHalfPriceOnceTheUpgradeIsBought()
	{
		StartNewGame();
		GameObject panel = BuildingPopup.GetInstance().transform.Find("BuyAdditional").gameObject;
		panel.SetActive(true);
		ProductDealerBoxBuyAdditional buy = panel.GetComponentInChildren<ProductDealerBoxBuyAdditional>();
		Assert.True(buy.upgradeOverlay.activeSelf);
		// The trade upgrade costs 1000 (10000 to 9000) and hides its overlay.
		buy.upgradeButton.onClick.Invoke();
		Assert.True(World.wheatTrade.IsActive());
		Assert.False(buy.upgradeOverlay.activeSelf);
		Assert.Equal(9000, Coins());

		buy.IncreaseDown();
		Engine.RunFrames(10);
		buy.IncreaseUp();
		// Ten frames of holding plus reach 15 units. At one and a half times the dealer price of
		// 400, 15 × 600 = 9000 uses every coin left.
		Assert.Equal(15, buy.amount);
		Press(buy.button);
		Assert.Equal(2015, Stock(World.silo, World.wheat));
		Assert.Equal(0, Coins());
		panel.SetActive(false);

		panel = BuildingPopup.GetInstance().transform.Find("SellAdditional").gameObject;
		panel.SetActive(true);
		ProductDealerBoxSellAdditional sell = panel.GetComponentInChildren<ProductDealerBoxSellAdditional>();
		Assert.Equal(2015, sell.amount);
		Press(sell.button);
		Assert.Equal(0, Stock(World.silo, World.wheat));
		// Selling at half the price of 400 pays 2015 × 200 into an empty purse.
		Assert.Equal(2015 * 200, Coins());
	}

	[Fact]
	public void TheFarmSellsWholePacksAndKeepsTheRest()
	{
		Change(() => World.wheat.unit_pack = 1000, () => World.wheat.unit_pack = 1);
		StartNewGame();
		World.silo.GetProduct(World.wheat).amount = 2500;
		GameObject panel = BuildingPopup.GetInstance().transform.Find("SellAdditional").gameObject;
		panel.SetActive(true);
		ProductDealerBoxSellAdditional sell = panel.GetComponentInChildren<ProductDealerBoxSellAdditional>();
		// The sell panel has its own upgrade, bought here for 1000 (10000 to 9000).
		sell.upgradeButton.onClick.Invoke();
		Assert.Equal(2500, sell.amount);
		Press(sell.button);
		Assert.Equal(500, Stock(World.silo, World.wheat));
		// 2500 with packs of 1000 sells 2 whole packs and keeps 500. Each pack pays half the price
		// of 400, so 9000 + 2 × 400 / 2.
		Assert.Equal(9000 + 2 * 400 / 2, Coins());
	}

	[Fact]
	public void MapPointSellsNowOrPaysWhenTheDelayIsDueAndDeliveriesReachTheBuilding()
	{
		StartInTractor();
		tractor.AddCargo(World.wheat, 1000);
		MapGoodsBox now = World.goodsBoxes[0];
		now.gameObject.SetActive(true);
		now.SellGoods();
		Engine.RunFrame();
		Assert.Equal(0, Carried(World.wheat));
		// The first goods box pays its price for each unit at once.
		Assert.Equal(10000 + now.goods[0].priceInt * 1000, Coins());

		int coins = Coins();
		tractor.AddCargo(World.wheat, 1000);
		MapGoodsBox later = World.goodsBoxes[1];
		later.gameObject.SetActive(true);
		// The second box sells with a 1h 30min delay: the cargo leaves at once, and the coins come
		// only once the delay is due.
		Assert.Equal("1h 30min", later.time.text);
		later.SellGoods();
		Engine.RunSeconds(70f);
		Assert.Equal(0, Carried(World.wheat));
		Assert.Equal(coins, Coins());
		DelayedSell delayed = GameController.getInstance().delayedSell;
		// Moving the entry's time back by 90 × 60 seconds makes it due. The next run pays it and
		// removes it from the list.
		delayed.products[0].time -= 90 * 60;
		Engine.RunSeconds(70f);
		Assert.Equal(coins + later.goods[0].priceInt * 1000, Coins());
		Assert.Empty(delayed.products);

		GameController.getInstance().delayedBuy.Add(World.silo, World.wheat, 500, 0f, 0f);
		Engine.RunSeconds(6f);
		// A delayed purchase of 500 wheat arrives in the silo within 6 seconds (2000 to 2500).
		Assert.Equal(2500, Stock(World.silo, World.wheat));
	}

	[Fact]
	public void ADelayedSaleIsKeptAcrossARestart()
	{
		GameSlots.GameSlot slot = StartNewGame();
		GameController.getInstance().delayedSell.Add(World.wheat, 100, 5000f, -1f);
		Restart(slot.slotNumber);
		Engine.RunSeconds(6f);
		// The sale added before the restart still pays: the starting 10000 plus the 5000 passed to
		// Add.
		Assert.Equal(15000, Coins());
	}

	// The night passes: the clock is put at dusk, then just before dawn.
	static void NextMorning()
	{
		DayCycle cycle = DayCycle.GetInstance();
		// Each hour is set and then given a frame, so the cycle sees dusk first and then the
		// coming dawn, one at a time.
		cycle.currentHour = cycle.nightStartHour;
		Engine.RunFrame();
		cycle.currentHour = cycle.dayStartHour - 0.0001f;
		Engine.RunFrame();
	}

	[Fact]
	public void EachMorningBringsNewPricesAndTheEventInTheNewspaper()
	{
		StartNewGame();
		FarmSellPoint.FarmSellPointProduct wheat = World.grainBuyer.GetSellProduct(World.wheat);
		Assert.Equal(400f, wheat.lastPrice);
		// The world's events: none, or the wheat price; mornings come until it does.
		for (int day = 0; day < 50 && GameController.getInstance().currentEvent != World.wheatEvent; day++) {
			float before = wheat.currentPrice;
			NextMorning();
			// Each morning the price of the day before becomes lastPrice.
			Assert.Equal(before, wheat.lastPrice);
		}
		Assert.Same(World.wheatEvent, GameController.getInstance().currentEvent);
		// Under the 50% event, wheat has to lie between 360 × 1.5 = 540 and 440 × 1.5 = 660, and
		// the shop's sell price becomes 300.
		Assert.InRange(wheat.currentPrice, 360f * 1.5f, 440f * 1.5f);
		Assert.Equal(300, World.wheat.sellCoinPrice);

		NewspaperActivator.getInstance().Open();
		Assert.Equal("WHEAT UP 50%", NewspaperActivator.getInstance().headline.text);
		Assert.True(NewspaperActivator.getInstance().newspaper.GetBool("Open"));
	}

	[Fact]
	public void BoughtUpgradesRaiseCapacityAndEnableTheAssistant()
	{
		StartNewGame();
		Assert.Equal(100000, World.silo.GetMaxCapacity());
		World.siloCapacity.Buy();
		Assert.Equal(150000, World.silo.GetMaxCapacity());
		World.siloCapacity.Buy();
		Assert.Equal(200000, World.silo.GetMaxCapacity());
		// The silo has two capacity levels: 100000, then 150000, then 200000. The two together
		// cost 9000 of the 10000 coins.
		Assert.False(World.siloCapacity.HasNextUpgrade());
		Assert.Equal(1000, Coins());

		MGPaymentSystem.getInstance().addCoins(9000);
		FarmBuildingUpgrade autoFuel = FarmBuildingUpgrade.GetUpgrade("AIAutoFuel");
		autoFuel.Buy();
		Assert.True(autoFuel.IsActive());
		World.cowPlaces.Buy();
		Assert.Equal(10, ((CowShedBuilding)World.cowshed).GetAvaiableCapacity(World.cow));
		// The auto-fuel upgrade and the cow places together cost 7000 of the 10000 coins, and the
		// cowshed then has room for 10 cows.
		Assert.Equal(3000, Coins());
	}

	[Fact]
	public void NotEnoughCoinsForAnUpgradeLeavesItUnbought()
	{
		StartNewGame();
		MGPaymentSystem.getInstance().addCoins(-9000);
		World.siloCapacity.Buy();
		// With 1000 coins the first silo level can't be bought, so the level, the capacity and the
		// coins stay as they were.
		Assert.Equal(0, World.siloCapacity.GetCurrentLevel());
		Assert.Equal(100000, World.silo.GetMaxCapacity());
		Assert.Equal(1000, Coins());
	}

	// The cows' next meal is due this many cycles ago, as if the player came back later.
	static void CowsWait(int cycles)
	{
		// The key depends on the current slot number, so it only works once a game is running.
		string key = "building_Cow_" + GameController.getInstance().currentSlot + "_next_update";
		// Moving the next update back by cycles × refreshTime makes that many meals due. The 5
		// seconds that follow let the cowshed catch up.
		MGPlayerPrefs.SetInt(key, MGPlayerPrefs.GetInt(key) - cycles * World.cow.refreshTime);
		Engine.RunSeconds(5f);
	}

	[Fact]
	public void CowsEatHayAndGiveMilkUntilTheFoodRunsOut()
	{
		StartNewGame();
		// The cow places bought, the milk still has room in the barn.
		World.cowPlaces.Buy();
		World.cowshed.GetProduct(World.cow).amount = 3;
		World.barn.GetProduct(World.hay).amount = 10;
		// Five seconds first, so that the cowshed's first check produces nothing before a cycle is
		// made due.
		Engine.RunSeconds(5f);
		Assert.Equal(0, Stock(World.barn, World.milk));
		CowsWait(1);
		Assert.Equal(7, Stock(World.barn, World.hay));
		// One cycle with 3 cows uses 3 hay (10 to 7) and gives 30 milk.
		Assert.Equal(30, Stock(World.barn, World.milk));
		Assert.False(Noticed(MGNotifications.NotificationTypes.NO_FOOD));
		CowsWait(3);
		// Three more cycles would need 9 hay and only 7 are left, so the hay runs out and NO_FOOD
		// is sent.
		Assert.Equal(0, Stock(World.barn, World.hay));
		Assert.True(Noticed(MGNotifications.NotificationTypes.NO_FOOD));
	}

	[Fact]
	public void MilkStopsWhenItsStoreIsFullWithANotice()
	{
		StartNewGame();
		World.cowshed.GetProduct(World.cow).amount = 3;
		World.barn.GetProduct(World.hay).amount = 100;
		// The barn is 5 short of full, and one cycle makes 30 milk, so production has to stop at
		// exactly full and send SPACE_FULL.
		World.barn.GetProduct(World.milk).amount = World.barn.GetAvaiableCapacity() - 5;
		Engine.RunSeconds(5f);
		CowsWait(1);
		Assert.Equal(0, World.barn.GetAvaiableCapacity());
		Assert.True(Noticed(MGNotifications.NotificationTypes.SPACE_FULL));
	}

	[Fact]
	public void ATrailerFillsTheSeederBesideItAndTheOldTriggersMoveOneUnitAFrame()
	{
		StartInTractor();
		VehiclesManager.GetInstance().Add(World.trailerAsset);
		VehiclesManager.GetInstance().Add(World.seeder);
		Engine.RunFrame();
		Vehicle trailer = VehiclesManager.GetInstance().allEquipment.OfType<Vehicle>().First(v => v.vehicleObject == World.trailerAsset);
		FarmEquipment seeder = VehiclesManager.GetInstance().allEquipment.First(e => e.vehicleObject == World.seeder);
		trailer.AddCargo(World.wheatSeed, 500);
		Touch(trailer, seeder.transform.Find("FillTrigger").GetComponent<Collider>(), "OnTriggerEnter");
		// Eight seconds in the seeder's FillTrigger move all 500 seed from the trailer.
		Engine.RunSeconds(8f);
		Assert.True(trailer.GetCargo(World.wheatSeed.path).isNull);
		Assert.Equal(500, seeder.GetCargo(World.wheatSeed.path).amount);
		// A last kilo of seed goes over too.
		Touch(trailer, seeder.transform.Find("FillTrigger").GetComponent<Collider>(), "OnTriggerExit");
		// The trailer leaves the trigger and comes back with one unit, which must go over too: 500
		// becomes 501.
		trailer.AddCargo(World.wheatSeed, 1);
		Touch(trailer, seeder.transform.Find("FillTrigger").GetComponent<Collider>(), "OnTriggerEnter");
		Engine.RunSeconds(1f);
		Assert.Equal(501, seeder.GetCargo(World.wheatSeed.path).amount);

		tractor.AddCargo(World.wheat, 20);
		int global = World.wheat.amount;
		Drive("OldSiloTrigger", 3f);
		Assert.Equal(0, Carried(World.wheat));
		// The old silo trigger adds the tractor's 20 wheat to the product's own amount, not to a
		// building.
		Assert.Equal(global + 20, World.wheat.amount);
		Leave("OldSiloTrigger");
		World.wheatSeed.amount = 5;
		Drive("OldBarnTrigger", 1f);
		Assert.Equal(5, Carried(World.wheatSeed));
		// The old barn trigger moves the product's own 5 seed into the tractor.
		Assert.Equal(0, World.wheatSeed.amount);
	}

	[Fact]
	public void TheOldTriggersMoveNothingForAVehicleWithoutTheirProducts()
	{
		StartInTractor();
		// A harvester: its tank takes crops only, and it comes empty.
		Change(() => World.harvesterAsset.canPickUp = new FarmProduct[] { World.wheat, World.corn }, () => World.harvesterAsset.canPickUp = null);
		VehiclesManager.GetInstance().Add(World.harvesterAsset);
		Engine.RunFrame();
		Vehicle harvester = VehiclesManager.GetInstance().vehicles.First(v => v.vehicleObject == World.harvesterAsset);

		// The tractor drives off the silo before its wheat is all in.
		tractor.AddCargo(World.wheat, 20);
		// The tractor leaves the old silo trigger after only 0.1 seconds, so the harvester touches
		// that trigger right after a transfer was cut off.
		Drive("OldSiloTrigger", 0.1f);
		Leave("OldSiloTrigger");
		int global = World.wheat.amount;
		Touch(harvester, GameObject.Find("OldSiloTrigger").GetComponent<Collider>(), "OnTriggerEnter");
		Engine.RunSeconds(1f);
		// The harvester carries no wheat, so the product's amount is unchanged.
		Assert.Equal(global, World.wheat.amount);

		World.wheatSeed.amount = 5;
		Drive("OldBarnTrigger", 1f);
		Leave("OldBarnTrigger");
		// The seed amount is set to 5 again after the tractor's visit, so the harvester would find
		// something to take.
		World.wheatSeed.amount = 5;
		Touch(harvester, GameObject.Find("OldBarnTrigger").GetComponent<Collider>(), "OnTriggerEnter");
		Engine.RunSeconds(1f);
		Assert.True(harvester.GetCargo(World.wheatSeed.path).isNull);
		// Wheat seed is not in the harvester's canPickUp list, so nothing moves and the 5 stay.
		Assert.Equal(5, World.wheatSeed.amount);
	}

	[Fact]
	public void TheBarnLoadsOnlyTheProductAlreadyCarried()
	{
		StartInTractor();
		tractor.AddCargo(World.fertilizer, 100);
		Drive("BarnTrigger", 1f);
		Assert.Equal(0, Carried(World.wheatSeed));
		// The barn adds to the fertilizer the tractor already carries, takes no wheat seed, and
		// sends TWO_TYPES_OF_CARGO.
		Assert.True(Carried(World.fertilizer) > 100);
		Assert.True(Noticed(MGNotifications.NotificationTypes.TWO_TYPES_OF_CARGO));
	}

	[Fact]
	public void UnloadingStopsWhenTheSiloIsFull()
	{
		StartInTractor();
		World.silo.GetProduct(World.wheat).amount = 99900;
		tractor.AddCargo(World.wheat, 500);
		Drive("SiloTrigger", 0.5f);
		Press(Box<ProductDealerBoxSell>(null, BuildingPopup.GetInstance().genericSell, World.wheat).button);
		// 99900 + 500 would go past the 100000 capacity, so only 100 go in and 400 stay in the
		// tractor.
		Assert.Equal(100000, Stock(World.silo, World.wheat));
		Assert.Equal(400, Carried(World.wheat));
	}

	[Fact]
	public void HoldingPlusOnAnUnloadRowStopsAtTheRoomLeft()
	{
		Change(() => World.wheat.weight = 2, () => World.wheat.weight = 1);
		StartInTractor();
		// The silo has room for 200 of weight: 100 units of wheat.
		World.silo.GetProduct(World.wheat).amount = 49900;
		tractor.AddCargo(World.wheat, 500);
		Drive("SiloTrigger", 0.5f);
		ProductDealerBoxSell unload = Box<ProductDealerBoxSell>(null, BuildingPopup.GetInstance().genericSell, World.wheat);
		// The row offers 100, and holding minus and then plus must not push it past that.
		Assert.Equal(100, unload.q);
		Hold(unload.DecreaseDown, unload.DecreaseUp, unload.minus, 2f);
		Hold(unload.IncreaseDown, unload.IncreaseUp, unload.plus, 3f);
		Assert.Equal(100, unload.q);
	}

	[Fact]
	public void AFullCowshedTakesNoMoreCowsAndSaysSo()
	{
		StartInTractor();
		World.cowshed.GetProduct(World.cow).amount = 5;
		tractor.AddCargo(World.cow, 2);
		Drive("CowshedTrigger", 0.5f);
		Press(Box<ProductDealerBoxSell>(null, BuildingPopup.GetInstance().genericSell, World.cow).button);
		Assert.Equal(5, Stock(World.cowshed, World.cow));
		Assert.Equal(2, Carried(World.cow));
		// Without the cow places upgrade, 5 cows fill the cowshed. The 2 carried stay, and the
		// no-space popup opens.
		Assert.True(BuildingPopup.GetInstance().noAnimalSpacePopup.GetBool("Open"));
	}

	[Fact]
	public void EachCowUpgradeAddsItsPlacesToTheCowshed()
	{
		CowShedBuildingUpgrade stalls = ScriptableObject.CreateInstance<CowShedBuildingUpgrade>();
		stalls.upgradeType = FarmBuildingUpgrade.FarmBuildingUpgradeTypes.ANIMAL;
		stalls.animalType = World.cow;
		// Without levels, the upgrade counts as one step adding its value of 3 cow places.
		stalls.hasLevels = false;
		stalls.value = 3;
		Change(() => World.cowshed.upgrades = new FarmBuildingUpgrade[] { World.cowPlaces, stalls }, () => World.cowshed.upgrades = new FarmBuildingUpgrade[] { World.cowPlaces });
		StartInTractor();
		tractor.AddCargo(World.cow, 8);
		Drive("CowshedTrigger", 0.5f);
		Press(Box<ProductDealerBoxSell>(null, BuildingPopup.GetInstance().genericSell, World.cow).button);
		// All 8 cows fit, where 5 already fill the shed without this upgrade in the cowshed's
		// list.
		Assert.Equal(8, Stock(World.cowshed, World.cow));
		Assert.Equal(0, Carried(World.cow));
	}

	[Fact]
	public void TooFewCoinsAtTheShopBuysNothing()
	{
		StartInTractor();
		OpenShop();
		ProductDealerBoxBuy buy = Box<ProductDealerBoxBuy>(BuildingPopup.GetInstance().genericBuy, null, World.wheatSeed);
		MGPaymentSystem.getInstance().addCoins(-9000);
		// The row still offers the 3333 seed chosen with 10000 coins. With 1000 left, pressing
		// buys nothing, keeps the coins and sends AI_NOMONEY.
		Press(buy.button);
		Assert.Equal(0, Carried(World.wheatSeed));
		Assert.Equal(1000, Coins());
		Assert.True(Noticed(MGNotifications.NotificationTypes.AI_NOMONEY));
	}
}
