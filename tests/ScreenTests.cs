/*
 * Tests the game's screens. Each fact starts a new game, drives the UI by invoking buttons,
 * toggles and pointer handlers directly, moves time on with Engine, and checks texts, animator
 * flags and object states. The static helpers are shared by every fact: Tractor picks the first
 * vehicle, EnterTractor seats the player in it, and Find and Labels read scene objects and their
 * visible texts. Every fact that enters the tractor then closes TutorialUI twice, because the
 * two-page tutorial keeps the vehicle paused until both pages are dismissed. Facts that change
 * language, event handlers or the served page put them back in finally blocks.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
	static Vehicle Tractor()
	{
		// Index 0 is the tractor a new slot starts with; the session tests check that a new slot
		// holds exactly one vehicle.
		return VehiclesManager.GetInstance().vehicles[0];
	}

	// The player gets into the tractor as the map's Enter button or the vehicle button does.
	static Vehicle EnterTractor()
	{
		// activeVehicle must be set before EnterVehicle is called, because EnterVehicle takes no
		// argument. The extra frame lets the scene react before the vehicle is fetched again.
		Player.GetInstance().activeVehicle = Tractor();
		MgNetworkPlayer.GetInstance().EnterVehicle();
		Engine.RunFrame();
		return Tractor();
	}

	static T Find<T>(string name) where T : Component
	{
		// GameObject.Find also accepts a hierarchy path such as "UI/Notice". If nothing matches,
		// the call on its null result throws, so a missing object fails the test at this point.
		return GameObject.Find(name).GetComponent<T>();
	}

	static string[] Labels(Component row)
	{
		// Texts come back in hierarchy order, and empty ones are dropped, so a row compares as a
		// plain list such as { "TRACTOR", "100%", "300kg" } whatever blank labels it has.
		return row.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != "").ToArray();
	}

	[Fact]
	public void HudFollowsCoinsFuelAndCargoAndItsMenuAndPopupsClose()
	{
		StartNewGame();
		Text coins = Object.FindObjectOfType<UICoinUpdate>().coinValue;
		// A new slot starts with 10000 coins, so paying 500 must show 9500 at once. The count-up
		// tween then has to end within the next 3 seconds.
		MGPaymentSystem.getInstance().addCoins(-500);
		Assert.Equal("9500", coins.text);
		Assert.True(LeanTween.isTweening(coins.gameObject));
		Engine.RunSeconds(3f);
		Assert.False(LeanTween.isTweening(coins.gameObject));

		Tractor().AddCargo(World.wheat, 300);
		Tractor().AddCargo(World.corn, 100);
		Vehicle tractor = EnterTractor();
		// Entering the tractor opens its two-page tutorial; two Close calls dismiss it, so the
		// driving HUD is checked unpaused.
		TutorialUI.GetInstance().Close();
		TutorialUI.GetInstance().Close();
		UIControl ui = UIControl.GetInstance();
		Assert.True(ui.drivingContent.activeSelf);
		// One inventory row is expected for each cargo kind, in the order the cargo was added.
		Assert.Equal(new[] { "300kg", "100kg" }, ui.invItemContainer.GetComponentsInChildren<InventoryItem>().Select(i => i.label.text));
		ui.cargoButton.onClick.Invoke();
		Assert.True(ui.anim.GetBool("Open"));
		ui.speedSlider.slider.value = 1f;
		Engine.RunSeconds(90f);
		// At full speed for 90 seconds the tank goes from 200 to 198. The fill bar shows 198 / 200
		// = 0.99, compared to 2 decimals.
		Assert.Equal(198, tractor.currentFuel);
		Assert.Equal(0.99f, ui.uFillFuel.image.fillAmount, 2);
		// Cargo no longer carried loses its row.
		tractor.RemoveCargo(World.corn.path, 100);
		Engine.RunFrame();
		Assert.Equal(new[] { "300kg" }, ui.invItemContainer.GetComponentsInChildren<InventoryItem>().Select(i => i.label.text));

		MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.LOW_FUEL);
		Assert.Equal(MGNotifications.NotificationTypes.LOW_FUEL, MGNotifications.GetInstance().notifications.Last().type);
		// Sending a notification both appends it to the list and shows its type name in the
		// UI/Notice text.
		Assert.Equal("LOW_FUEL", GameObject.Find("UI/Notice").GetComponent<Text>().text);

		MainMenu menu = Object.FindObjectOfType<MainMenu>();
		menu.OpenMenu();
		Assert.True(ui.isMenuOpen);
		menu.CloseMenu();
		Assert.False(ui.isMenuOpen);
		// Closing the menu has to bring its panel back to the origin and show the driving content
		// again.
		Assert.Equal(Vector3.zero, menu.transform.localPosition);
		Assert.True(ui.drivingContent.activeSelf);

		Animator window = Find<Animator>("StorePopup");
		window.SetBool("Open", true);
		UIMap map = Object.FindObjectOfType<UIMap>();
		map.OpenCloseMap();
		// One call has to close the store popup and also bring an opened map back to its SMALL
		// camera mode.
		ui.CloseAllPopups();
		Assert.False(window.GetBool("Open"));
		Assert.Equal(UIMap.MapCameraMode.SMALL, map.mode);
	}

	[Fact]
	public void MapListsPlacesFiltersPansZoomsAndCentresOnARow()
	{
		StartNewGame();
		Vehicle tractor = Tractor();
		tractor.AddCargo(World.wheat, 300);
		EnterTractor();
		TutorialUI.GetInstance().Close();
		TutorialUI.GetInstance().Close();
		MapIconPoint fieldPoint = Object.FindObjectsOfType<MapIconPoint>().First(p => p.field != null);
		// The description is set before the map opens, so the field row is expected to show it in
		// upper case.
		fieldPoint.mapPointDescription = "By the road";
		UIMap map = Object.FindObjectOfType<UIMap>();
		map.OpenCloseMap();
		Assert.True(map.normalMap.gameObject.activeSelf);
		// Opening the full map pauses the vehicle; closing it at the end resumes it.
		Assert.False(tractor.isActive);

		MapItem[] rows = map.itemsList.GetComponentsInChildren<MapItem>();
		MapItemFarmBuilding silo = rows.OfType<MapItemFarmBuilding>().First();
		// 2000 wheat in a silo of 100000 capacity reads as 2% full.
		Assert.Equal(new[] { "SILO", "Wheat", "2000", "Corn", "0", "2%" }, Labels(silo));
		Assert.Equal(new[] { "GRAIN DEALER", "WHEAT", "400", "CORN", "450" }, Labels(rows.OfType<MapItemGrainDealer>().Single()));
		MapItemVehicle vehicleRow = rows.OfType<MapItemVehicle>().Single();
		Assert.Equal(new[] { "TRACTOR", "100%", "300kg" }, Labels(vehicleRow));
		MapItemField[] fields = rows.OfType<MapItemField>().ToArray();
		// There is one map row for each field in Fields, no more.
		Assert.Equal(Fields.GetInstance().fields.Length, fields.Length);
		MapItemField described = fields.Single(f => f.iconPoint == fieldPoint);
		Assert.Equal(new[] { fieldPoint.mapPointName.ToUpper(), "BY THE ROAD" }, new[] { described.headerText.text, described.descriptionText.text });
		// Exactly one field is expected to be locked in a new game. Its buy button raises the
		// shared choice dialog with the field's price.
		MapItemField forSale = fields.Single(f => !f.iconPoint.field.IsUnlocked);
		Assert.True(forSale.buyButton.gameObject.activeSelf);
		forSale.buyButton.onClick.Invoke();
		Assert.Equal("Buy this field for 5000 coins?", World.choiceDialog.mainText.text);

		Transform cam = map.renderTextureCam.transform;
		MapDisplay display = Object.FindObjectOfType<MapDisplay>();
		// A pointer event with no event system is enough, because the handlers are called
		// directly.
		PointerEventData drag = new PointerEventData(null);
		display.OnPointerDown(drag);
		drag.delta = new Vector2(5f, 0f);
		float before = cam.position.x;
		display.OnDrag(drag);
		Engine.RunFrames(3);
		// A drag to the right (+5 on x) has to move the render camera left, so the map follows the
		// finger.
		Assert.True(cam.position.x < before);
		// 200 more drags push the camera far past the map edge, so the check below tests the clamp
		// at -1178 + 155 = -1023, not the distance dragged.
		for (int i = 0; i < 200; i++) {
			display.OnDrag(drag);
			Engine.RunFrame();
		}
		Assert.Equal(-1178f + 155f, cam.position.x, 1);
		map.ZoomIn();
		map.ZoomIn();
		map.ZoomIn();
		// Three zoom steps in from the opened map are expected to reach an orthographic size of
		// 120.
		Assert.Equal(120f, map.renderTextureCam.orthographicSize);

		// Filter 1 controls vehicles. Turning it off hides both the list row and the map icon, and
		// turning it on shows the icon again.
		map.filters[1].GetComponent<Toggle>().isOn = false;
		Assert.False(vehicleRow.gameObject.activeSelf);
		Assert.False(vehicleRow.iconPoint.container.activeSelf);
		map.filters[1].GetComponent<Toggle>().isOn = true;
		Assert.True(vehicleRow.iconPoint.container.activeSelf);

		silo.toggle.isOn = true;
		// Selecting a row centres the camera on that place's icon and lights its marker.
		Assert.Equal(silo.iconPoint.transform.position.x, cam.position.x);
		Assert.True(silo.iconPoint.markerActive.activeSelf);
		MapItemPlayer me = map.itemsList.GetComponentInChildren<MapItemPlayer>();
		me.toggle.isOn = true;
		// Selecting the player's row clears the silo's toggle, so only one row is selected at a
		// time. The camera centres on the tractor because the player sits in it.
		Assert.False(silo.toggle.isOn);
		Assert.Equal(tractor.transform.position.x, cam.position.x);

		map.OpenCloseMap();
		Assert.True(tractor.isActive);
		Assert.False(map.normalMap.gameObject.activeSelf);
	}

	[Fact]
	public void ReopenedMapShowsTheStockAsItIsNow()
	{
		StartNewGame();
		UIMap map = Object.FindObjectOfType<UIMap>();
		map.OpenCloseMap();
		// The map is opened and closed once before the stock changes, so the reopened list must be
		// refreshed and not reused from the first opening.
		map.OpenCloseMap();
		World.silo.GetProduct(World.wheat).amount = 60000;
		map.OpenCloseMap();
		MapItemFarmBuilding silo = map.itemsList.GetComponentsInChildren<MapItemFarmBuilding>()[0];
		// 60000 of 100000 capacity reads as 60%.
		Assert.Equal(new[] { "SILO", "Wheat", "60000", "Corn", "0", "60%" }, Labels(silo));
		// After three openings there is still one grain dealer row, so reopening does not add rows
		// twice.
		Assert.Single(map.itemsList.GetComponentsInChildren<MapItemGrainDealer>());
	}

	[Fact]
	public void AccordionMapPausesTheVehicleAndHighlightsAPlace()
	{
		StartNewGame();
		Vehicle tractor = EnterTractor();
		TutorialUI.GetInstance().Close();
		TutorialUI.GetInstance().Close();
		MapAccordion accordion = UIControl.GetInstance().transform.Find("MapAccordion").GetComponent<MapAccordion>();
		// Activating the accordion object is what opens it and pauses the vehicle; deactivating it
		// resumes the vehicle.
		accordion.gameObject.SetActive(true);
		Assert.False(tractor.isActive);
		MapAccordionItem barn = accordion.items[1];
		Assert.Equal("BARN", barn.headerText.text);
		barn.mapPoint.GetComponent<Button>().onClick.Invoke();
		Assert.True(barn.isActive);
		// The clicked place's map point turns red and its item becomes active.
		Assert.Equal(Color.red, barn.mapPoint.GetComponent<Image>().color);
		accordion.gameObject.SetActive(false);
		Assert.True(tractor.isActive);
		// Reopened, the same place opens again.
		accordion.gameObject.SetActive(true);
		barn.mapPoint.GetComponent<Button>().onClick.Invoke();
		// After a reopen, the same click has to paint the header with the accordion's active
		// background colour.
		Assert.Equal(accordion.activeBgColor, barn.header.GetComponent<Image>().color);
	}

	[Fact]
	public void TutorialShowsItsPagesOnceAndNothingWhenSwitchedOff()
	{
		StartNewGame();
		TutorialUI tutorial = TutorialUI.GetInstance();
		Vehicle tractor = EnterTractor();
		Assert.True(tutorial.content.activeSelf);
		Assert.Equal("Tractor page 1", tutorial.descriptionText.text);
		// The open tutorial pauses the vehicle until its last page is closed.
		Assert.False(tractor.isActive);
		tutorial.Close();
		// The first Close moves on to page 2 of 2; the second hides the tutorial.
		Assert.Equal("2/2", tutorial.page.text);
		tutorial.Close();
		Assert.False(tutorial.content.activeSelf);
		Assert.True(tractor.isActive);
		TutorialManager.GetInstance().TriggerTutorial("Tractor");
		// A tutorial already shown does not open again when triggered a second time.
		Assert.False(tutorial.content.activeSelf);

		TutorialActive off = Find<TutorialActive>("TutorialOFF");
		off.GetComponent<Button>().onClick.Invoke();
		// Pressing the OFF button stores tutorial state 1 and shows the active-state object of the
		// ON button.
		Assert.Equal(1, GameSettings.GetInstance().GetTutorialState());
		Assert.True(Find<TutorialActive>("TutorialON").activeState.activeSelf);
		TutorialManager.GetInstance().TriggerTutorial("Silos");
		Assert.False(tutorial.content.activeSelf);
		// With tutorials off, a tutorial never shown is neither displayed nor marked done.
		Assert.False(World.tutorials[2].isDone);
	}

	[Fact]
	public void ChosenLanguageIsStoredAndShownTextsFollow()
	{
		StartNewGame();
		MapAccordion accordion = UIControl.GetInstance().transform.Find("MapAccordion").GetComponent<MapAccordion>();
		accordion.gameObject.SetActive(true);
		Text barn = accordion.items[1].headerText;
		// The finally block switches back to English, so a failed assert does not leave Polish
		// selected for later tests.
		try {
			Find<Button>("pl").onClick.Invoke();
			Assert.Equal("STODOŁA", barn.text);
			Assert.Equal("pl", PlayerPrefs.GetString("UserSelectedLanguage"));
			// An unknown language code leaves the stored choice unchanged.
			Find<LanguageSelectionUi>("Settings").LanguageSelected("xx");
			Assert.Equal("pl", PlayerPrefs.GetString("UserSelectedLanguage"));
		} finally {
			Find<Button>("en").onClick.Invoke();
		}
		Assert.Equal("BARN", barn.text);
	}

	[Fact]
	public void DayTurnsToNightWithLightsAndTheTimeIsSavedPerSlot()
	{
		GameSlots.GameSlot slot = StartNewGame();
		DayCycle cycle = DayCycle.GetInstance();
		VehicleLight light = Tractor().lights[0];
		int nights = 0;
		// The handler is kept in a variable so that exactly the same delegate can be removed in
		// finally.
		EventsManager.NightStart onNight = () => nights++;
		EventsManager.OnNightStart += onNight;
		try {
			// From 19.4, the first 10 seconds turn the vehicle lights on while it is still day; 25
			// seconds more reach night and raise OnNightStart once.
			cycle.currentHour = 19.4f;
			Engine.RunSeconds(10f);
			Assert.True(light.projector.enabled);
			Assert.True(cycle.isDay);
			Engine.RunSeconds(25f);
			Assert.False(cycle.isDay);
			Assert.Equal(1, nights);
		} finally {
			EventsManager.OnNightStart -= onNight;
		}
		// The save is made at night, so the restarted slot has to come back dark with the lights
		// on.
		GameController.getInstance().GetDefault().SaveGame();

		Restart(slot.slotNumber);
		Assert.False(DayCycle.GetInstance().isDay);
		Assert.True(Tractor().lights[0].projector.enabled);
		DayCycle.GetInstance().currentHour = 5.9f;
		// Set just before 6, 40 seconds reach daytime, and the lights go off again.
		Engine.RunSeconds(40f);
		Assert.True(DayCycle.GetInstance().isDay);
		Assert.False(Tractor().lights[0].projector.enabled);
	}

	[Fact]
	public void GraphicsQualitySetsThePlantDetailAndTheAIRadius()
	{
		StartNewGame();
		Player player = Player.GetInstance();
		// Quality 0 gives a near AI trigger of 40 and one plant LOD distance of 20. Quality 2
		// gives a far trigger of 140 and a LOD distance of 60.
		GameSettings.GetInstance().SetGraphicsQuality(0);
		Assert.Equal(40f, player.AITrigger.radius);
		Assert.Equal(new[] { 20f }, Fields.GetInstance().GetLODDistances());
		GameSettings.GetInstance().SetGraphicsQuality(2);
		Assert.Equal(140f, player.AITriggerFar.radius);
		Assert.Equal(new[] { 60f }, Fields.GetInstance().GetLODDistances());
	}

	[Fact]
	public void SavingReportsTheFarmValueAndTheFriendsBoxListsIt()
	{
		StartNewGame();
		SocialManager social = SocialManager.GetInstance();
		// The name is set only for this save, so the submitted score can be told apart; finally
		// puts "Player" back.
		social.userName = "Screens";
		try {
			GameController.getInstance().GetDefault().SaveGame();
		} finally {
			social.userName = "Player";
		}
		// The score submitted with the save must equal the farm value that GameController reports.
		int value = GameController.getInstance().GetFarmValue();
		SocialManager.FarmSocialScore mine = social.scoreList.Single(s => s.user.name == "Screens");
		Assert.Equal(value, mine.value);

		// The friends box asks the leaderboard once: one row a score, and no more when opened again.
		GameObject box = GameObject.Find("Settings").transform.Find("FriendsBox").gameObject;
		// The box is activated, deactivated and activated again, and it still has exactly one row
		// for each score.
		box.SetActive(true);
		box.SetActive(false);
		box.SetActive(true);
		UIFriendScore[] rows = box.GetComponentsInChildren<UIFriendScore>();
		Assert.Equal(social.scoreList.Count, rows.Length);
		Assert.Contains(new[] { mine.rank.ToString(), "Screens", value.ToString() }, rows.Select(Labels));

		UIControl.GetInstance().ShareFacebook();
		// Sharing publishes the same farm value.
		Assert.Equal(value, FacebookManager.GetInstance().published.Last());
	}

	[Fact]
	public void LinkBannerFollowsTheServersAnswerAndItsTriggerOpensThePopup()
	{
		Engine.RunFrame();
		// Before the server has answered, the banner stays hidden.
		Assert.False(GameObject.Find("UI").transform.Find("LinkBanner").gameObject.activeSelf);
		// The last page the game asked the web server for is the one whose answer decides the
		// banner.
		string page = WebServer.asked.Last();
		try {
			WebServer.Serve(page, "1");
			// The world is rebuilt after each new answer so that the game asks again and reads it.
			World.Build();
			StartNewGame();
			GameObject link = GameObject.Find("LinkActivator");
			Assert.True(GameObject.Find("LinkBanner").activeSelf);
			Collider walker = Player.GetInstance().GetComponent<CharacterController>();
			Animator popup = LinkPopup.getInstance().GetComponent<Animator>();
			// The trigger messages are sent by hand with the player's character controller as the
			// other collider.
			link.SendMessage("OnTriggerEnter", walker);
			Assert.True(popup.GetBool("Open"));
			link.SendMessage("OnTriggerExit", walker);
			Assert.False(popup.GetBool("Open"));

			WebServer.Serve(page, "0");
			World.Build();
			Engine.RunFrame();
			// An answer of "0" removes both the activator and the banner from the scene, so Find
			// returns null.
			Assert.Null(GameObject.Find("LinkActivator"));
			Assert.Null(GameObject.Find("LinkBanner"));
		} finally {
			// A null answer stops the page being served, so other tests see no banner.
			WebServer.Serve(page, null);
		}
	}

	[Fact]
	public void AFailedAutosaveIsReportedToTheAnalytics()
	{
		GameSlots.GameSlot slot = StartNewGame();
		// A directory put in place of the slot's vehicles file makes every write to that path
		// fail.
		string blocker = Path.Combine(dataPath, "vehicles_" + slot.slotNumber + ".mg");
		File.Delete(blocker);
		Directory.CreateDirectory(blocker);
		int sent = GoogleAnalyticsV3.instance.events.Count;
		// 121 seconds cover one autosave at 120 seconds. The first analytics event sent after that
		// point has to carry the save error and the file name.
		Engine.RunSeconds(121f);
		Assert.StartsWith("General SaveData error|Access to the path", GoogleAnalyticsV3.instance.events[sent]);
		Assert.Contains("vehicles_" + slot.slotNumber, GoogleAnalyticsV3.instance.events[sent]);
	}
}
