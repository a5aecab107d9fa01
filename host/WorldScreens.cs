/*
 * Builds the screens in two passes. ScreenAssets runs once and registers an atlas sprite for each
 * product, building and extra icon name. It also makes the grain dealer asset and its building,
 * the tutorials, the tractor's light, the inventory item, the map row templates, the player map
 * mark and the friend score row. ScreenScene runs for each world. It hangs the main menu, store
 * window, tutorial, settings, map, accordion and link objects under the HUD, handing them the
 * templates from the first pass. It needs BuildHud's UI first. NetworkScene later adds an icon
 * renderer to the player mark.
 */
using UnityEngine;
using UnityEngine.UI;

// The screens: the HUD's rows and windows, the map with its list, the accordion map, tutorials,
// settings, language, leaderboard and the outside link.
public static partial class World
{
	public static FarmSellPoint grainDealer;
	/// <summary>
	/// This building is not in the buildings list, so it gets no stock and no accordion item. Only
	/// the dealer's map icon uses it.
	/// </summary>
	static FarmBuilding dealerBuilding;
	public static TutorialObject[] tutorials;
	static InventoryItem invItemPrefab;
	static MapItemPlayer playerRow;
	/// <summary>
	/// The templates are kept as RectTransforms, which is what UIMap's item fields take.
	/// </summary>
	static RectTransform simpleRow, buildingRow, dealerRow, vehicleRow, fieldRow, friendRow;
	static GameObject mapPlayerPrefab;

	// ---- assets ----

	static partial void ScreenAssets()
	{
		// Only store entries that are FarmProducts get an icon. The cow counts, being a
		// FarmAnimal. Vehicles and tools are skipped.
		foreach (Inapp i in store) {
			FarmProduct p = i as FarmProduct;
			if (p != null) {
				Icon(p.iconName);
			}
		}
		foreach (FarmBuilding b in buildings) {
			Icon(b.iconName);
		}
		Icon("home");
		Icon("dealer");
		// "GrainDealer" is the icon name that dealerBuilding uses below.
		Icon("GrainDealer");

		grainDealer = Asset<FarmSellPoint>("GrainDealer");
		grainDealer.pointName = "Grain dealer";
		// Wheat's current price, 800, is above its last, 700. Corn's, 900, is below its last, 950.
		grainDealer.sellProducts = new[] { SellPrice(wheat, 800, 700), SellPrice(corn, 900, 950) };
		dealerBuilding = Asset<FarmBuilding>("GrainDealer");
		dealerBuilding.buildingName = dealerBuilding.iconName = "GrainDealer";
		dealerBuilding.iconAtlasName = "icons_atlas";
		// The tutorials have 2, 2 and 1 pages.
		tutorials = new[] { Tutorial("WelcomeGame", 2), Tutorial("Tractor", 2), Tutorial("Silos", 1) };

		Vehicle tractor = tractorPrefab.GetComponent<Vehicle>();
		// A light is added only when the tractor prefab has none, so a second pass would not add
		// another.
		if (tractor.lights.Length == 0) {
			VehicleLight light = Child(tractorPrefab, "Light").AddComponent<VehicleLight>();
			light.projector = light.gameObject.AddComponent<Projector>();
			light.flares = new[] { Child(light.gameObject, "Flare") };
			tractor.lights = new[] { light };
		}

		GameObject inv = Child(prefabs, "InventoryItem");
		inv.AddComponent<RectTransform>();
		invItemPrefab = inv.AddComponent<InventoryItem>();
		invItemPrefab.label = UIText(inv, "Label");
		invItemPrefab.icon = Child(inv, "Icon").AddComponent<Image>();

		// The order here matters. DealerRow reads grainDealer's sell products, and VehicleRow uses
		// the inventory item made above.
		playerRow = Row<MapItemPlayer>("PlayerRow");
		simpleRow = Row<MapItem>("SimpleRow").GetComponent<RectTransform>();
		fieldRow = FieldRow();
		buildingRow = BuildingRow();
		dealerRow = DealerRow();
		vehicleRow = VehicleRow();

		mapPlayerPrefab = Child(prefabs, "PlayerMark");
		mapPlayerPrefab.AddComponent<MapIconPlayerColor>();

		GameObject friend = Child(prefabs, "FriendScore");
		friendRow = friend.AddComponent<RectTransform>();
		UIFriendScore score = friend.AddComponent<UIFriendScore>();
		score.rankText = UIText(friend, "Rank");
		score.userName = UIText(friend, "Name");
		score.userScore = UIText(friend, "Score");
	}

	// The sprite atlas "icons_atlas" as Resources/icons_atlas holds it: one sprite per name.
	static void Icon(string name)
	{
		// Each sprite is a 1 by 1 texture, keyed as "icons_atlas/" plus the name, for example
		// "icons_atlas/Wheat". This is the pair that Product and Building store.
		Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
		s.name = name;
		Resources.Register("icons_atlas/" + name, s);
	}

	static FarmSellPoint.FarmSellPointProduct SellPrice(FarmProduct product, float price, float last)
	{
		FarmSellPoint.FarmSellPointProduct p = new FarmSellPoint.FarmSellPointProduct();
		p.product = product;
		p.currentPrice = price;
		p.lastPrice = last;
		return p;
	}

	static TutorialObject Tutorial(string name, int pages)
	{
		TutorialObject t = Asset<TutorialObject>(name);
		t.screens = new TutorialObject.TutorialScreen[pages];
		for (int i = 0; i < pages; i++) {
			t.screens[i] = new TutorialObject.TutorialScreen();
			t.screens[i].headerText = name;
			t.screens[i].descriptionText = name + " page " + (i + 1);
			// For a two-page tutorial, the page labels read "1/2" and "2/2".
			t.screens[i].page = (i + 1) + "/" + pages;
		}
		return t;
	}

	// A list row of the map: header, description, icons, its toggle and details.
	static T Row<T>(string name) where T : MapItem
	{
		GameObject go = Child(prefabs, name);
		go.AddComponent<RectTransform>();
		go.AddComponent<Animator>();
		go.AddComponent<LayoutElement>();
		T item = go.AddComponent<T>();
		item.toggle = go.AddComponent<Toggle>();
		// The listener ignores the toggle's new value and calls StateChanged on every change.
		item.toggle.onValueChanged.AddListener(on => item.StateChanged());
		item.headerText = UIText(go, "Header");
		item.descriptionText = UIText(go, "Description");
		item.iconBackground = Child(go, "Background").AddComponent<Image>();
		item.icon = Child(go, "Icon").AddComponent<Image>();
		item.detailsContainer = Child(go, "Details").AddComponent<RectTransform>();
		return item;
	}

	static RectTransform FieldRow()
	{
		MapItemField f = Row<MapItemField>("FieldRow");
		f.buyButton = Child(f.gameObject, "Buy").AddComponent<Button>();
		// The buy button calls the row's BuyField.
		f.buyButton.onClick.AddListener(f.BuyField);
		f.ownedField = Child(f.gameObject, "Owned");
		f.fieldToBuy = Child(f.gameObject, "ToBuy");
		f.ownedText = Child(f.gameObject, "OwnedText");
		return f.GetComponent<RectTransform>();
	}

	static RectTransform BuildingRow()
	{
		MapItemFarmBuilding b = Row<MapItemFarmBuilding>("BuildingRow");
		// The product row is its own template under the prefabs holder, not a child of the
		// building row.
		GameObject row = Child(prefabs, "ProductRow");
		b.productRow = row.AddComponent<RectTransform>();
		ProductAmount amount = row.AddComponent<ProductAmount>();
		amount.icon = Child(row, "Icon").AddComponent<Image>();
		amount.label = UIText(row, "Label");
		amount.amount = UIText(row, "Amount");
		b.itemsList = Child(b.detailsContainer.gameObject, "Products").AddComponent<RectTransform>();
		b.fillLabel = UIText(b.gameObject, "Fill");
		return b.GetComponent<RectTransform>();
	}

	static RectTransform DealerRow()
	{
		MapItemGrainDealer d = Row<MapItemGrainDealer>("DealerRow");
		d.showNewspaper = Child(d.gameObject, "Newspaper").AddComponent<Button>();
		// There is one price entry per sell product, all named "Price", each tied to the product
		// at the same index.
		d.prices = new UIItemPrice[grainDealer.sellProducts.Length];
		for (int i = 0; i < d.prices.Length; i++) {
			UIItemPrice p = d.prices[i] = Child(d.detailsContainer.gameObject, "Price").AddComponent<UIItemPrice>();
			p.product = grainDealer.sellProducts[i].product;
			p.productTxt = UIText(p.gameObject, "Product");
			p.priceTxt = UIText(p.gameObject, "Price");
			p.upIcon = Child(p.gameObject, "Up");
			p.equalIcon = Child(p.gameObject, "Equal");
			p.downIcon = Child(p.gameObject, "Down");
		}
		return d.GetComponent<RectTransform>();
	}

	static RectTransform VehicleRow()
	{
		MapItemVehicle v = Row<MapItemVehicle>("VehicleRow");
		// Vehicle rows list their cargo with the inventory item template.
		v.productRow = invItemPrefab.GetComponent<RectTransform>();
		v.leftColumn = Column(v, "Left");
		v.rightColumn = Column(v, "Right");
		v.fuel = fuel;
		v.resetButton = Child(v.gameObject, "Reset").AddComponent<Button>();
		v.enterButton = Child(v.gameObject, "Enter").AddComponent<Button>();
		return v.GetComponent<RectTransform>();
	}

	static GridLayoutGroup Column(MapItemVehicle v, string name)
	{
		GameObject go = Child(v.detailsContainer.gameObject, name);
		go.AddComponent<RectTransform>();
		return go.AddComponent<GridLayoutGroup>();
	}

	// ---- scene ----

	static GameObject SceneChild(GameObject parent, string name)
	{
		// Unlike Child, which returns an active object, this returns an inactive one, and the
		// caller activates it after wiring.
		GameObject go = Inactive(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static partial void ScreenScene()
	{
		// The controller gets the inventory item template again in each new world.
		GameController.getInstance().invItemPrefab = invItemPrefab;
		GameObject ui = UIControl.GetInstance().gameObject;

		GameObject menu = SceneChild(ui, "MainMenu");
		menu.AddComponent<RectTransform>();
		menu.AddComponent<MainMenu>();
		menu.SetActive(true);

		GameObject window = SceneChild(ui, "StorePopup");
		window.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
		window.AddComponent<UIWindow>();
		window.SetActive(true);

		GameObject tutorial = SceneChild(ui, "Tutorial");
		TutorialUI tutorialUI = tutorial.AddComponent<TutorialUI>();
		tutorialUI.content = Child(tutorial, "Content");
		// The tutorial's content starts hidden.
		tutorialUI.content.SetActive(false);
		tutorialUI.headerText = UIText(tutorialUI.content, "Header");
		tutorialUI.descriptionText = UIText(tutorialUI.content, "Description");
		tutorialUI.page = UIText(tutorialUI.content, "Page");
		tutorialUI.imageOverlay = Child(tutorial, "Overlay");
		tutorialUI.icon = Child(Child(tutorialUI.content, "Frame"), "Image").AddComponent<Image>();
		tutorial.SetActive(true);
		GameObject manager = Inactive("TutorialManager");
		manager.AddComponent<TutorialManager>().tutorials = tutorials;
		manager.SetActive(true);

		GameObject settings = SceneChild(ui, "Settings");
		TutorialActive on = TutorialButton(settings, TutorialActive.TutorialState.ON);
		TutorialActive off = TutorialButton(settings, TutorialActive.TutorialState.OFF);
		// The ON and OFF buttons each reference the other.
		on.otherButtons = new[] { off };
		off.otherButtons = new[] { on };
		LanguageSelectionUi languages = settings.AddComponent<LanguageSelectionUi>();
		// One button per language code, each calling its own ButtonPressed.
		foreach (string code in new[] { "en", "pl", "de" }) {
			GameObject b = Child(settings, code);
			LanguageSelectionButton language = b.AddComponent<LanguageSelectionButton>();
			language.languageSelectionUi = languages;
			b.AddComponent<Button>().onClick.AddListener(language.ButtonPressed);
		}
		// The friends' scores, a panel that opens on demand.
		GameObject box = SceneChild(settings, "FriendsBox");
		UIFriendsBox friends = box.AddComponent<UIFriendsBox>();
		// friendRow is the score row template from ScreenAssets.
		friends.friendPref = friendRow;
		friends.friendsContect = Child(box, "Friends").AddComponent<RectTransform>();
		settings.SetActive(true);

		BuildMap(ui);
		BuildAccordion(ui);

		GameObject popup = Inactive("LinkPopup");
		popup.AddComponent<Animator>();
		popup.AddComponent<LinkPopup>();
		popup.SetActive(true);
		GameObject link = Inactive("LinkActivator");
		link.AddComponent<BoxCollider>().isTrigger = true;
		link.AddComponent<LinkActivator>().banner = Child(ui, "LinkBanner");
		link.SetActive(true);
	}

	static TutorialActive TutorialButton(GameObject parent, TutorialActive.TutorialState state)
	{
		GameObject go = Child(parent, "Tutorial" + state);
		go.AddComponent<Button>();
		TutorialActive t = go.AddComponent<TutorialActive>();
		t.type = state;
		t.activeState = Child(go, "Active");
		return t;
	}

	static MapIconPoint PlaceIcon(MapIconPoint.MapIconType type, float x, float z)
	{
		// Each icon is a clone of the vehicle icon template placed at height 1700, with world x
		// and z.
		MapIconPoint p = Object.Instantiate(vehicleIconPrefab).GetComponent<MapIconPoint>();
		p.type = type;
		p.transform.position = new Vector3(x, 1700f, z);
		if (type != MapIconPoint.MapIconType.FIELD) {
			// Any icon that is not a field loses its field-to-buy markers.
			p.markerActiveFieldToBuy = p.markerInactiveFieldToBuy = null;
		}
		return p;
	}

	static void BuildMap(GameObject ui)
	{
		GameObject go = SceneChild(ui, "Map");
		UIMap map = go.AddComponent<UIMap>();
		GameObject cam = Child(go, "MapCamera");
		map.renderTextureCam = cam.AddComponent<Camera>();
		map.renderTextureCam.orthographic = true;
		cam.AddComponent<Rigidbody>();
		map.north = Child(go, "North").AddComponent<RectTransform>();
		map.smallMap = Child(go, "SmallMap").AddComponent<RectTransform>();
		GameObject normal = Child(go, "NormalMap");
		// The large map starts hidden.
		normal.SetActive(false);
		map.normalMap = normal.AddComponent<RectTransform>();
		map.scrollRect = normal.AddComponent<ScrollRect>();
		GameObject display = Child(normal, "Display");
		display.AddComponent<RectTransform>();
		// The map display shows a 512 by 512 render texture.
		display.AddComponent<RawImage>().texture = new RenderTexture(512, 512, 0);
		display.AddComponent<MapDisplay>().UIMap = map;
		GameObject list = Child(normal, "List");
		map.itemsList = list.AddComponent<RectTransform>();
		list.AddComponent<ToggleGroup>();
		map.showHideAnimator = list.AddComponent<Animator>();
		map.player = mapPlayerPrefab;
		// Only the player's row is cloned here, into the list and its toggle group. The other rows
		// are handed over as templates.
		MapItemPlayer me = Object.Instantiate(playerRow, map.itemsList);
		me.UIMap = map;
		me.toggle.group = list.GetComponent<ToggleGroup>();
		map.simpleItem = simpleRow;
		map.farmBuildingItem = buildingRow;
		map.grainDealerItem = dealerRow;
		map.vehicleItem = vehicleRow;
		map.fieldItem = fieldRow;
		// The Buildings filter covers three icon types: farm buildings, dealers and the grain
		// dealer.
		map.filters = new[] {
			Filter(map, "Buildings", MapIconPoint.MapIconType.FARM_BUILDING, MapIconPoint.MapIconType.DEALER, MapIconPoint.MapIconType.GRAIN_DEALER),
			Filter(map, "Vehicles", MapIconPoint.MapIconType.VEHICLE),
			Filter(map, "Fields", MapIconPoint.MapIconType.FIELD)
		};

		// x is raised by 150 before each use. The silo lands at -750, the barn at -600, then -450
		// and -300, all at z = -1000.
		float x = -900f;
		foreach (FarmBuilding b in buildings) {
			PlaceIcon(MapIconPoint.MapIconType.FARM_BUILDING, x += 150f, -1000f).farmBuilding = b;
		}
		// The grain dealer's icon uses both the sell point and its own building asset.
		MapIconPoint dealer = PlaceIcon(MapIconPoint.MapIconType.GRAIN_DEALER, -300f, -600f);
		dealer.sellPoint = grainDealer;
		dealer.farmBuilding = dealerBuilding;
		// Each Field in the scene gets an icon at its position, named for example "Field 0".
		foreach (Field f in Object.FindObjectsOfType<Field>()) {
			MapIconPoint p = PlaceIcon(MapIconPoint.MapIconType.FIELD, f.transform.position.x, f.transform.position.z);
			p.field = f;
			p.mapPointName = "Field " + f.index;
		}
		go.SetActive(true);
	}

	static UIMapFilter Filter(UIMap map, string name, params MapIconPoint.MapIconType[] types)
	{
		GameObject go = Child(map.normalMap.gameObject, name);
		Toggle toggle = go.AddComponent<Toggle>();
		// Every filter starts switched on, and its listener ignores the new value.
		toggle.isOn = true;
		UIMapFilter f = go.AddComponent<UIMapFilter>();
		f.types = types;
		f.animator = go.AddComponent<Animator>();
		f.uiMap = map;
		toggle.onValueChanged.AddListener(on => f.ValueChanged());
		return f;
	}

	// The accordion map: one item per building, its point on the picture; opened by activating it.
	static void BuildAccordion(GameObject ui)
	{
		GameObject go = SceneChild(ui, "MapAccordion");
		MapAccordion accordion = go.AddComponent<MapAccordion>();
		accordion.playerPoint = Child(go, "PlayerPoint");
		accordion.playerPoint.AddComponent<RectTransform>();
		// One accordion item per building, in the buildings list's order.
		accordion.items = new MapAccordionItem[buildings.Count];
		for (int i = 0; i < buildings.Count; i++) {
			GameObject row = Child(go, buildings[i].buildingName);
			row.AddComponent<Button>();
			row.AddComponent<LayoutElement>();
			MapAccordionItem item = accordion.items[i] = row.AddComponent<MapAccordionItem>();
			item.building = buildings[i];
			item.header = Child(row, "Header");
			item.header.AddComponent<Image>();
			item.headerText = UIText(item.header, "Text");
			item.headerText.gameObject.AddComponent<TextLocalization>();
			item.text = UIText(row, "Text");
			item.text.gameObject.AddComponent<TextLocalization>();
			item.icon = Child(row, "Icon").AddComponent<Image>();
			// The map points are children of the accordion root, not of their rows. Each point
			// refers back to its item.
			item.mapPoint = Child(go, "Point" + i);
			item.mapPoint.AddComponent<RectTransform>();
			item.mapPoint.AddComponent<Image>();
			item.mapPoint.AddComponent<Button>();
			item.mapPoint.AddComponent<MapAccordionPoint>().item = item;
		}
	}
}
