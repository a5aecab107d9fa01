/*
 * Plays the game's field work end to end: tractors bought through VehiclesManager, tools hitched
 * by sending the trigger messages a real contact would send, seed or fertilizer loaded from the
 * barn through the network player's transfer command, then tools switched on over the field and a
 * few frames run. Each test starts a new slot through GameTest, sets field cells by nearest point,
 * and checks cell type, stage, quantity and the tools' cargo afterwards. The helpers rely on list
 * order: a newly bought tool or vehicle is taken as the last entry, and tractors are told apart by
 * their index among field tractors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FieldTests : GameTest
{
	// Bought in the store, driven into with the vehicle (the contact's trigger messages), switched on over the field.
	// The field tractor at the field's edge sows the cell under it from 5 units of seed loaded at the barn.
	static FieldTool SowWithFiveSeeds()
	{
		Vehicle tractor = Tractor(0, 0f, 30f);
		FieldTool seeder = Hitch(World.seeder, tractor);
		// Five units are what one cell takes (100 loaded leaves 95 after one cell below), so the
		// cargo runs out on the first cell, which SeederOutOfSeedsStopsAndTellsThePlayer relies
		// on.
		Load(tractor, World.wheatSeed, 5);
		SwitchOn(seeder);
		Engine.RunFrames(2);
		return seeder;
	}

	static FieldTool Hitch(FarmTool asset, Vehicle vehicle)
	{
		VehiclesManager.GetInstance().Add(asset);
		// The tool just bought is taken as the last entry of allEquipment; the cast throws if that
		// entry is not a FieldTool.
		FieldTool tool = (FieldTool)VehiclesManager.GetInstance().allEquipment.Last();
		VehicleConnection c = vehicle.GetConnection(tool.slotType);
		// The tool is moved onto the vehicle's connection for its slot type so that the two
		// colliders meet there.
		tool.transform.position = c.transform.position;
		Collider hitch = tool.transform.Find("Hitch").GetComponent<Collider>();
		// Both sides are told of the contact, the connection first and then the tool's Hitch
		// collider; DontRequireReceiver keeps either call quiet where a side has no handler.
		c.SendMessage("OnTriggerEnter", hitch, SendMessageOptions.DontRequireReceiver);
		hitch.SendMessage("OnTriggerEnter", c.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		// One frame lets the hitch complete, since callers check connectedVehicle right after this
		// returns.
		Engine.RunFrame();
		return tool;
	}

	static void SwitchOn(FieldTool tool)
	{
		tool.SendAction(FarmVehicleAction.FarmBuildingActions.ACTIVATE);
		// ACTIVATE alone does not put the tool over ground, so its colliders are sent into the
		// field as well.
		OverField(tool);
	}

	// The lowered working colliders touch the field's trigger.
	static void OverField(FieldTool tool)
	{
		// Each lowered collider is told it entered the field's trigger; raised colliders are left
		// out.
		foreach (Collider col in tool.collidersLowered) {
			col.SendMessage("OnTriggerEnter", World.field.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		}
	}

	// The n-th field tractor bought in the store, driven to put its back hitch over (x, z).
	static Vehicle Tractor(int n, float x, float z)
	{
		// Tractors are bought only until index n exists, so a tractor already owned is reused and
		// Tractor(1, ...) buys a second one only when there is just one.
		while (Tractors().Count <= n) {
			VehiclesManager.GetInstance().Add(World.fieldTractorAsset);
		}
		return Drive(Tractors()[n], x, z);
	}

	static System.Collections.Generic.List<Vehicle> Tractors()
	{
		// Field tractors are picked out of all vehicles by their asset, in the vehicles list's
		// order, so n counts only this kind.
		return VehiclesManager.GetInstance().vehicles.FindAll(v => v.vehicleObject == World.fieldTractorAsset);
	}

	static Vehicle Drive(Vehicle v, float x, float z)
	{
		// The body goes 3 units further along z than the target, which puts the back hitch over
		// (x, z).
		v.transform.position = new Vector3(x, 0f, z + 3f);
		Engine.RunFrames(2);
		return v;
	}

	// Loaded at the barn as its load row does (LoadSeedItem.LoadItem).
	static void Load(Vehicle v, FarmProduct product, int amount)
	{
		// The command takes indexes, not objects: the barn's place in World.buildings and the
		// product's row in its buildingProducts; a product the barn lacks gives -1.
		int b = World.buildings.IndexOf(World.barn);
		int p = World.barn.buildingProducts.FindIndex(bp => bp.farmProduct == product);
		MgNetworkPlayer.GetInstance().CallCmdTransferFromBuildingToVehicle(v.netId.Value, b, p, amount, false);
	}

	static PlantObject Set(float x, float z, Plants.PlantTypes type, PlantStages stage, int quantity)
	{
		// The cell nearest (x, z) is written directly; the casts fit the cell's sbyte type and
		// byte stage and quantity, so a quantity above 255 would wrap.
		PlantObject cell = Cell(x, z);
		cell.plantType = (sbyte)type;
		cell.plantStage = (byte)stage;
		cell.quantity = (byte)quantity;
		return cell;
	}

	static PlantObject Cell(float x, float z)
	{
		return World.field.FindNearestData(new Vector2(x, z));
	}

	[Fact]
	public void PloughTurnsTheCellUnderItToPlowed()
	{
		StartNewGame();
		PlantObject cell = Set(0f, 30f, Plants.PlantTypes.WHEAT, PlantStages.HARVESTED, 6);
		Vehicle tractor = Tractor(0, 0f, 30f);
		// The player's trigger meets the tractor's Body collider and the enter button is pressed,
		// so the tractor is being driven before the plough is hitched.
		Player.GetInstance().gameObject.SendMessage("OnTriggerEnter", tractor.transform.Find("Body").GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		UIControl.GetInstance().transform.Find("EnterButton/Body").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Engine.RunFrame();
		FieldTool plough = Hitch(World.plough, tractor);
		Assert.Same(tractor, plough.connectedVehicle);
		// With a tool hitched to the driven tractor, the on/off control shows its On button;
		// pressing it is what sets plough.isActive.
		Transform onOff = UIControl.GetInstance().transform.Find("Driving/ToolOnOff");
		Assert.True(onOff.Find("On").gameObject.activeInHierarchy);
		onOff.Find("On").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(plough.isActive);
		// The button only activates, so the plough is put over the field by hand and the cell is
		// worked in the two frames after.
		OverField(plough);
		Engine.RunFrames(2);
		Assert.Equal((byte)PlantStages.PLOWED, cell.plantStage);
		Assert.Equal((sbyte)Plants.PlantTypes.NOTHING, cell.plantType);
	}

	[Fact]
	public void SeederSowsFromItsCargoAndPloughSeederPlowsAndSowsInOnePass()
	{
		StartNewGame();
		Vehicle tractor = Tractor(0, 0f, 30f);
		FieldTool seeder = Hitch(World.seeder, tractor);
		Load(tractor, World.wheatSeed, 100);
		// Loading 100 leaves the barn at 900, so it held 1000 wheat seed at the new game's start.
		Assert.Equal(900, World.barn.GetProduct(World.wheatSeed).amount);
		SwitchOn(seeder);
		Engine.RunFrames(2);
		PlantObject cell = Cell(0f, 30f);
		Assert.Equal((sbyte)Plants.PlantTypes.WHEAT, cell.plantType);
		// One sown cell gets quantity 6 and takes 5 seeds: 100 minus 5 leaves the 95 checked next.
		Assert.Equal(6, cell.quantity);
		Assert.Equal(95, seeder.cargo[0].amount);

		// Corn stubble sits under the second tractor's ploughSeeder; after one pass it is PLOWED
		// and sown with wheat.
		PlantObject stubble = Set(2f, 30f, Plants.PlantTypes.CORN, PlantStages.HARVESTED, 6);
		Vehicle second = Tractor(1, 2f, 30f);
		FieldTool both = Hitch(World.ploughSeeder, second);
		Load(second, World.wheatSeed, 10);
		// A second seed in another slot: each cell is sown from the first slot only.
		second.AddCargo(World.grassSeed, 10);
		SwitchOn(both);
		Engine.RunFrames(2);
		Assert.Equal((sbyte)Plants.PlantTypes.WHEAT, stubble.plantType);
		Assert.Equal((byte)PlantStages.PLOWED, stubble.plantStage);
		// 10 wheat seed minus the 5 for one cell leaves 5, while the grass seed in the other slot
		// stays at 10.
		Assert.Equal(5, both.cargo[0].amount);
		Assert.Equal(10, both.GetCargo(World.grassSeed.path).amount);
	}

	// A tractor that carries nothing itself puts what it loads into one tool, not into each.
	[Fact]
	public void SeedLoadedIntoATractorWithTwoToolsGoesIntoOne()
	{
		StartNewGame();
		Vehicle tractor = Tractor(0, 0f, 20f);
		FieldTool seeder = Hitch(World.seeder, tractor);
		FieldTool mower = Hitch(World.mower, tractor);
		// The mower's capacity is raised so it could take the seed too, and put back in finally
		// even if Load throws; the seed still lands only in the seeder.
		World.mower.capacity = 100;
		try {
			Load(tractor, World.wheatSeed, 5);
		} finally {
			World.mower.capacity = 0;
		}
		Assert.Equal(5, seeder.GetCargo(World.wheatSeed.path).amount);
		Assert.Empty(mower.cargo);
	}

	[Fact]
	public void SownCropGrowsStageByStageToItsLastStage()
	{
		StartNewGame();
		FieldTool seeder = SowWithFiveSeeds();
		PlantObject cell = Cell(0f, 30f);
		Assert.Contains(cell, World.field.seededPlants);
		// plantTime is moved back by 45 so the cell counts as sown earlier and its next stage
		// falls within the seconds run below.
		cell.plantTime -= 45;
		Engine.RunSeconds(5.5f);
		Assert.Equal((byte)PlantStages.START, cell.plantStage);
		Engine.RunSeconds(20f);
		Assert.Equal((byte)PlantStages.ELEVATOR, cell.plantStage);
		// Having reached ELEVATOR, the cell is no longer in seededPlants.
		Assert.DoesNotContain(cell, World.field.seededPlants);
	}

	[Fact]
	public void SprayerFertilizesAGrowingCropFromItsManureAndItIsSaved()
	{
		GameSlots.GameSlot slot = StartNewGame();
		PlantObject cell = Set(0f, 30f, Plants.PlantTypes.WHEAT, PlantStages.START, 6);
		Vehicle tractor = Tractor(0, 0f, 30f);
		FieldTool sprayer = Hitch(World.sprayer, tractor);
		Load(tractor, World.fertilizer, 5);
		SwitchOn(sprayer);
		// Switching on starts the Spray emission and DEACTIVATE stops it, all before any frame
		// runs.
		Assert.True(sprayer.transform.Find("Spray").GetComponent<ParticleSystem>().enableEmission);
		// Switched off, the spray stops; on again, it runs.
		sprayer.SendAction(FarmVehicleAction.FarmBuildingActions.DEACTIVATE);
		Assert.False(sprayer.transform.Find("Spray").GetComponent<ParticleSystem>().enableEmission);
		SwitchOn(sprayer);
		Assert.True(sprayer.transform.Find("Spray").GetComponent<ParticleSystem>().enableEmission);
		Engine.RunFrames(2);
		// The last manure fertilizes the cell, its empty slot goes, and the spray stops.
		Assert.True(cell.isFertilized);
		// The 5 fertilizer loaded are all used on the one START cell under the sprayer, so the
		// cargo list is empty.
		Assert.Empty(sprayer.cargo);
		Assert.False(sprayer.transform.Find("Spray").GetComponent<ParticleSystem>().enableEmission);
		// 121 seconds of play give the game time to autosave the fertilized cell before it returns
		// to the menu.
		Engine.RunSeconds(121f);
		// Left for the menu: a new slot's field is not fertilized.
		UIControl.GetInstance().GoToMenu();
		StartNewGame();
		Assert.False(Cell(0f, 30f).isFertilized);
		// Restart builds a fresh world on the same save folder and continues the first slot, whose
		// saved cell comes back fertilized.
		Restart(slot.slotNumber);
		Assert.True(Cell(0f, 30f).isFertilized);
	}

	[Fact]
	public void HarvesterFillsItsCargoByTheCropsAmount()
	{
		StartNewGame();
		PlantObject ripe = Set(0f, 30f, Plants.PlantTypes.WHEAT, PlantStages.ELEVATOR, 6);
		// Of the two ripe wheat cells of 6, the plain one yields 6 and the fertilized one 9,
		// giving the 15 checked later.
		PlantObject fertilized = Set(0f, 31f, Plants.PlantTypes.WHEAT, PlantStages.ELEVATOR, 6);
		fertilized.isFertilized = true;
		VehiclesManager.GetInstance().Add(World.harvesterAsset);
		Vehicle harvester = VehiclesManager.GetInstance().vehicles.Last();
		// At z = 27 the header reaches the cell at 30; moving to 28 brings it over 31.
		harvester.transform.position = new Vector3(0f, 0f, 27f);
		FieldTool header = Hitch(World.header, harvester);
		SwitchOn(header);
		Engine.RunFrames(2);
		Assert.Equal((byte)PlantStages.HARVESTED, ripe.plantStage);
		Assert.Equal(6, harvester.GetCargo(World.wheat.path).amount);
		harvester.transform.position = new Vector3(0f, 0f, 28f);
		Engine.RunFrames(2);
		Assert.Equal(15, harvester.GetCargo(World.wheat.path).amount);

		// Full, driven by the AI with the AIAutoCrop upgrade bought: the crop goes straight into the silo.
		FarmBuildingUpgrade.GetUpgrade("AIAutoCrop").Buy();
		// 15 plus 7985 makes 8000, which the test treats as full.
		harvester.AddCargo(World.wheat, 7985);
		harvester.StartAI();
		Set(0f, 32f, Plants.PlantTypes.WHEAT, PlantStages.ELEVATOR, 6);
		harvester.transform.position = new Vector3(0f, 0f, 29f);
		Engine.RunFrames(2);
		// Full and driven by the AI with the upgrade, the harvester sends the crop of the cell at
		// z = 32 to the silo, which is then expected to hold 2006 wheat.
		Assert.Equal(2006, World.silo.GetProduct(World.wheat).amount);
		Assert.Equal((byte)PlantStages.HARVESTED, Cell(0f, 32f).plantStage);
		// A later crop of corn is stored as corn.
		Set(0f, 33f, Plants.PlantTypes.CORN, PlantStages.ELEVATOR, 6);
		harvester.transform.position = new Vector3(0f, 0f, 30f);
		Engine.RunFrames(2);
		Assert.Equal(6, World.silo.GetProduct(World.corn).amount);
		// Corn is stored under its own product, so the silo's wheat stays at 2006.
		Assert.Equal(2006, World.silo.GetProduct(World.wheat).amount);
	}

	[Fact]
	public void GrassIsMownWindrowedTeddedAndLoadedAsHay()
	{
		StartNewGame();
		PlantObject grass = Set(0f, 34f, Plants.PlantTypes.GRASS, PlantStages.ELEVATOR, 9);
		Vehicle tractor = Tractor(0, 0f, 28f);
		FieldTool mower = Hitch(World.mower, tractor);
		FieldTool windrower = Hitch(World.windrower, tractor);
		SwitchOn(mower);
		SwitchOn(windrower);
		Engine.RunFrames(2);
		// Mowing makes the grass HARVESTED; driving the tractor to 34 brings the windrower over it
		// and turns it into WINDROW.
		Assert.Equal((byte)PlantStages.HARVESTED, grass.plantStage);
		Drive(tractor, 0f, 34f);
		Assert.Equal((byte)PlantStages.WINDROW, grass.plantStage);

		PlantObject other = Set(-2f, 33f, Plants.PlantTypes.GRASS, PlantStages.HARVESTED, 9);
		FieldTool tedder = Hitch(World.tedder, Tractor(1, -2f, 33f));
		SwitchOn(tedder);
		Engine.RunFrames(2);
		// The tedder leaves its cell PLOWED and moves the 9 grass into the cell nearest (-2, 32).
		Assert.Equal((byte)PlantStages.PLOWED, other.plantStage);
		Assert.Equal((sbyte)Plants.PlantTypes.GRASS, Cell(-2f, 32f).plantType);
		Assert.Equal(9, Cell(-2f, 32f).quantity);

		Vehicle third = Tractor(2, 0f, 34f);
		FieldTool wagon = Hitch(World.loaderWagon, third);
		SwitchOn(wagon);
		Engine.RunFrames(2);
		// The loader wagon picks up the windrowed 9 as hay; the cell becomes PLOWED and is back in
		// seededPlants.
		Assert.Equal(9, wagon.GetCargo(World.hay.path).amount);
		Assert.Equal((byte)PlantStages.PLOWED, grass.plantStage);
		Assert.Contains(grass, World.field.seededPlants);
	}

	[Fact]
	public void BalerDropsABaleThatTheBaleLoaderPicksUp()
	{
		StartNewGame();
		for (int z = 28; z < 35; z++) {
			// Seven windrowed grass cells of 240 lie along x = 0, z 28 to 34, the route the baler
			// is driven.
			Set(0f, z, Plants.PlantTypes.GRASS, PlantStages.WINDROW, 240);
		}
		Vehicle tractor = Tractor(0, 0f, 28f);
		FieldTool baler = Hitch(World.baler, tractor);
		SwitchOn(baler);
		for (int z = 28; z < 35; z++) {
			// The tractor moves one cell at a time so the baler passes over each; by the end a
			// bale has been dropped.
			Drive(tractor, 0f, z);
		}
		Bale bale = Object.FindObjectOfType<Bale>();
		// The dropped bale has no parent, is recorded once in Fields.bales with the same data
		// object, and the baler is left empty.
		Assert.Null(bale.transform.parent);
		Bale.BaleData saved = Assert.Single(Fields.GetInstance().bales);
		Assert.Same(bale.data, saved);
		Assert.Equal(1, saved.baleType);
		Assert.Empty(baler.cargo);

		FieldTool loader = Hitch(World.baleLoader, Tractor(1, bale.transform.position.x, bale.transform.position.z));
		// The loader's Pickup trigger is told the bale entered; the bale leaves Fields.bales at
		// once.
		loader.transform.Find("Pickup").SendMessage("OnTriggerEnter", bale.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		Assert.Empty(Fields.GetInstance().bales);
		// After five seconds the loader holds 1 grass and shows only the first of its bale
		// elements.
		Engine.RunSeconds(5f);
		Assert.Equal(1, loader.GetCargo(World.grass.path).amount);
		Assert.True(loader.GetComponent<CargoBaleShow>().showElements[0].activeSelf);
		Assert.False(loader.GetComponent<CargoBaleShow>().showElements[1].activeSelf);
	}

	static byte[] Ground()
	{
		Texture2D image = new Texture2D(64, 64);
		// ReadPixels copies from whatever RenderTexture.active is, so the field's texture is made
		// active first and cleared after; the PNG bytes are compared as a whole.
		RenderTexture.active = World.field.texture;
		image.ReadPixels(new Rect(0, 0, 64, 64), 0, 0);
		RenderTexture.active = null;
		return image.EncodeToPNG();
	}

	[Fact]
	public void FieldsGroundAndBalesAreAutosavedAndComeBackWithTheSlot()
	{
		GameSlots.GameSlot slot = StartNewGame();
		// The bare ground is captured before sowing so the sown and the reloaded ground can be
		// compared against it.
		byte[] bare = Ground();
		FieldTool seeder = SowWithFiveSeeds();
		GameObject bale = Object.Instantiate(World.strawBale, new Vector3(3f, 0f, 28f), Quaternion.identity);
		bale.GetComponent<Bale>().isActive = true;
		// 121 seconds let the autosave write the field data and the ground image, both named by
		// field index and slot number.
		Engine.RunSeconds(121f);
		string dir = Application.persistentDataPath + "/";
		Assert.True(System.IO.File.Exists(dir + "field_ 0_" + slot.slotNumber + ".mg"));
		Assert.True(System.IO.File.Exists(dir + "field_image_0_" + slot.slotNumber + ".mg"));
		byte[] ground = Ground();
		Assert.NotEqual(bare, ground);
		// Saved and left for the menu: a new slot's ground starts bare.
		UIControl.GetInstance().GoToMenu();
		StartNewGame();
		Assert.Equal(bare, Ground());

		// Continuing the saved slot brings back the sown cell, its empty neighbour, the ground
		// bytes and the bale at (3, 0, 28).
		Restart(slot.slotNumber);
		PlantObject cell = Cell(0f, 30f);
		Assert.Equal((sbyte)Plants.PlantTypes.WHEAT, cell.plantType);
		Assert.Equal(6, cell.quantity);
		Assert.Contains(cell, World.field.seededPlants);
		Assert.Equal((sbyte)Plants.PlantTypes.NOTHING, Cell(1f, 30f).plantType);
		Assert.Equal(ground, Ground());
		Bale back = Object.FindObjectOfType<Bale>();
		Assert.Equal(new Vector3(3f, 0f, 28f), back.transform.position);
		Assert.Same(back.data, Assert.Single(Fields.GetInstance().bales));
	}

	// The player walks into the field's sale sign; the offer is confirmed or not.
	static FieldActivator WalkIntoSaleSign(bool buy)
	{
		FieldActivator sign = Object.FindObjectOfType<FieldActivator>();
		// The player's collider entering the sign opens the choice dialog with the 5000-coin
		// offer; only Confirm buys.
		sign.SendMessage("OnTriggerEnter", Player.GetInstance().GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		Assert.Equal("Buy this field for 5000 coins?", World.choiceDialog.mainText.text);
		if (buy) {
			World.choiceDialog.Confirm();
		}
		return sign;
	}

	[Fact]
	public void FieldForSaleIsBoughtFromItsSignAndUnlocked()
	{
		int changes = 0;
		EventsManager.FieldChangeAction heard = f => changes++;
		// The event is static, so the counting handler is removed in finally to keep it from
		// outliving the test.
		EventsManager.OnFieldChangeAction += heard;
		try {
			GameSlots.GameSlot slot = StartNewGame();
			Assert.False(World.saleField.IsUnlocked);
			FieldActivator sign = WalkIntoSaleSign(true);
			// Paying 5000 leaves 5000, so a new game starts with 10000 coins.
			Assert.Equal(5000, MGPaymentSystem.getInstance().getCoins());
			Assert.True(World.saleField.IsUnlocked);
			Assert.True(MGPlayerPrefs.HasKey("Field_1_" + slot.slotNumber));
			Assert.Equal(1, changes);
			Assert.False(sign.gameObject.activeSelf);
		} finally {
			EventsManager.OnFieldChangeAction -= heard;
		}
	}

	[Fact]
	public void FieldIsNotUnlockedWithoutEnoughCoins()
	{
		StartNewGame();
		// 10000 minus 6000 leaves 4000, short of the 5000 price: the confirm takes nothing, the
		// field stays locked and the sign stays up.
		MGPaymentSystem.getInstance().addCoins(-6000);
		WalkIntoSaleSign(true);
		Assert.Equal(4000, MGPaymentSystem.getInstance().getCoins());
		Assert.False(World.saleField.IsUnlocked);
		Assert.True(Object.FindObjectOfType<FieldActivator>().gameObject.activeSelf);
	}

	[Fact]
	public void SeederOutOfSeedsStopsAndTellsThePlayer()
	{
		StartNewGame();
		FieldTool seeder = SowWithFiveSeeds();
		// The five seeds go on the first cell, so the seeder is empty, has switched itself off and
		// has posted NO_SEEDS.
		Assert.Empty(seeder.cargo);
		Assert.False(seeder.isActive);
		Assert.Equal(MGNotifications.NotificationTypes.NO_SEEDS, MGNotifications.GetInstance().notifications.Last().type);
		Drive((Vehicle)seeder.connectedParent, 1f, 30f);
		// Driven on, the switched-off seeder leaves the next cell unsown.
		Assert.Equal((sbyte)Plants.PlantTypes.NOTHING, Cell(1f, 30f).plantType);
	}

	[Fact]
	public void HarvesterStopsWhenFullOrHoldingAnotherCrop()
	{
		StartNewGame();
		VehiclesManager.GetInstance().Add(World.harvesterAsset);
		Vehicle harvester = VehiclesManager.GetInstance().vehicles.Last();
		harvester.transform.position = new Vector3(0f, 0f, 27f);
		FieldTool header = Hitch(World.header, harvester);
		// 7998 plus the ripe cell's 6 passes 8000, so switching on posts VEHICLE_FULL, turns the
		// header off and leaves the cell ripe.
		harvester.AddCargo(World.wheat, 7998);
		PlantObject ripe = Set(0f, 30f, Plants.PlantTypes.WHEAT, PlantStages.ELEVATOR, 6);
		SwitchOn(header);
		Engine.RunFrames(2);
		Assert.Equal(MGNotifications.NotificationTypes.VEHICLE_FULL, MGNotifications.GetInstance().notifications.Last().type);
		Assert.False(header.isActive);
		Assert.Equal((byte)PlantStages.ELEVATOR, ripe.plantStage);

		harvester.RemoveAllCargo(World.wheat.path, 100000);
		// With the wheat cleared, 10 corn makes ripe wheat a second kind of cargo, refused with
		// TWO_TYPES_OF_CARGO.
		harvester.AddCargo(World.corn, 10);
		SwitchOn(header);
		Engine.RunFrames(2);
		Assert.Equal(MGNotifications.NotificationTypes.TWO_TYPES_OF_CARGO, MGNotifications.GetInstance().notifications.Last().type);
		Assert.False(header.isActive);
		Assert.Equal(10, harvester.GetCargo(World.corn.path).amount);
		Assert.Equal((byte)PlantStages.ELEVATOR, ripe.plantStage);
	}
}
