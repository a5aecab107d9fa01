/*
 * Fills in the trade and animal assets, then wires them into the running scene. TradeAssets sets
 * up the tractor and trailer cargo, the cowshed and cow, the silo and cow upgrades, the seed shop,
 * the grain buyer with its wheat price event, the seeder's fill trigger and the four dealer box
 * prefabs, and keeps the shared pieces in the static fields. TradeScene reads those fields: the
 * buy and sell boxes, grainBuyer, wheatTrade and the additional boxes. So TradeAssets has to run
 * first. Most scene objects are built inactive, given their fields and only then activated.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

// Buildings, animals and trade: the tractor's cargo and checkbox, the building triggers, the building popup with
// its dealer boxes, the seed shop, the grain buyer with its market, the map sell points, the upgrades, the cows.
public static partial class World
{
	public static FarmBuilding seedShop;
	public static FarmSellPoint grainBuyer;
	public static FarmPriceEvent wheatEvent;
	public static FarmBuildingUpgrade siloCapacity;
	public static CowShedBuildingUpgrade cowPlaces;
	public static FarmProductUpgrade wheatTrade;
	public static FarmCar trailerAsset;
	/// <summary>
	/// Filled by TradeScene; each box's index is also its distanceLevel.
	/// </summary>
	public static MapGoodsBox[] goodsBoxes = new MapGoodsBox[2];
	/// <summary>
	/// Built by Box in TradeAssets. TradeScene hands the buy and sell boxes to the GameController
	/// and the additional boxes to the popup's additional lists.
	/// </summary>
	public static RectTransform buyBox, sellBox, buyAdditionalBox, sellAdditionalBox;

	static partial void TradeAssets()
	{
		tractorAsset.capacity = 5000;
		// Only products in this list can be loaded onto the tractor; the trailer below takes wheat
		// seed only.
		tractorAsset.canPickUp = new FarmProduct[] { wheat, corn, wheatSeed, fertilizer, hay, cow };

		// The cowshed's animal places come from the cow upgrade.
		CowShedBuilding shed = (CowShedBuilding)cowshed;
		// Two levels are made by Upgrade: level 1 gives 10 places for 2000 and level 2 gives 20
		// places for 4000 (2000 × 2).
		cowPlaces = Upgrade<CowShedBuildingUpgrade>("CowPlaces", FarmBuildingUpgrade.FarmBuildingUpgradeTypes.ANIMAL, 10, 20, 2000);
		cowPlaces.animalType = cow;
		cowPlaces.value = 5;
		shed.upgrades = new FarmBuildingUpgrade[] { cowPlaces };
		shed.animals = new FarmAnimal[] { cow };
		cow.building = shed;
		cow.refreshTime = 60;
		FarmAnimal.FarmProductConsume food = new FarmAnimal.FarmProductConsume();
		food.product = hay;
		food.building = barn;
		FarmAnimal.FarmProductProduce produce = new FarmAnimal.FarmProductProduce();
		produce.product = milk;
		// The cowshed's capacity is its places; the milk is kept in the barn.
		produce.building = barn;
		produce.units = 10;
		cow.consume = new FarmAnimal.FarmProductConsume[] { food };
		cow.produce = new FarmAnimal.FarmProductProduce[] { produce };

		// The price doubles at the second level: 150000 capacity costs 3000 and 200000 costs 6000.
		siloCapacity = Upgrade<FarmBuildingUpgrade>("SiloCapacity", FarmBuildingUpgrade.FarmBuildingUpgradeTypes.CAPACITY, 150000, 200000, 3000);
		silo.upgrades = new FarmBuildingUpgrade[] { siloCapacity };
		// Unlike the building upgrades, this is not built through Upgrade, so it gets no levels
		// and no "BuildingUpgrades/" registration; it only goes into the store.
		wheatTrade = Asset<FarmProductUpgrade>("WheatTrade");
		wheatTrade.inappKey = "WheatTrade";
		wheatTrade.coinPrice = 1000;
		store.Add(wheatTrade);

		seedShop = Asset<FarmBuilding>("SeedShop");
		seedShop.buildingName = "SeedShop";
		seedShop.buildingType = FarmBuilding.buildingTypes.DEALER;
		seedShop.sellProducts = new FarmProduct[] { wheatSeed, fertilizer, wheat };

		grainBuyer = Asset<FarmSellPoint>("GrainBuyer");
		FarmSellPoint.FarmSellPointProduct sp = new FarmSellPoint.FarmSellPointProduct();
		sp.product = wheat;
		// The one entry at index 0 is the one TradeScene resets to a price of 0.
		grainBuyer.sellProducts = new FarmSellPoint.FarmSellPointProduct[] { sp };
		wheatEvent = Asset<FarmPriceEvent>("WheatPrice");
		wheatEvent.product = wheat;
		wheatEvent.priceMulti = 1.5f;
		wheatEvent.upText = new string[] { "<NAME> UP <VALUE>%" };

		trailerAsset = Asset<FarmCar>("Trailer");
		trailerAsset.vehicleName = "Trailer";
		trailerAsset.resourcesPath = "Vehicles/Trailer";
		trailerAsset.capacity = 5000;
		trailerAsset.canPickUp = new FarmProduct[] { wheatSeed };
		VehiclePrefab(trailerAsset);
		// A trailer beside the seeder fills it.
		GameObject seederPrefab = Resources.Load<GameObject>(seeder.resourcesPath);
		// The trigger is added to the loaded seeder prefab itself, so every seeder built from it
		// afterwards carries a trigger that puts wheat seed into its FarmEquipment.
		GameObject fill = Child(seederPrefab, "FillTrigger");
		fill.AddComponent<BoxCollider>().isTrigger = true;
		VehicleTrigger vt = fill.AddComponent<VehicleTrigger>();
		vt.equipment = seederPrefab.GetComponent<FarmEquipment>();
		vt.productsPut = new List<FarmProduct> { wheatSeed };

		// Each call builds a prefab under prefabs from the public fields of the given box type.
		buyBox = Box<ProductDealerBoxBuy>("BuyProductBox");
		sellBox = Box<ProductDealerBoxSell>("SellProductBox");
		buyAdditionalBox = Box<ProductDealerBoxBuyAdditional>("BuyAdditionalBox");
		sellAdditionalBox = Box<ProductDealerBoxSellAdditional>("SellAdditionalBox");
	}

	/// <summary>
	/// Builds levels 1 and 2, with values level1 and level2 and prices price and 2 × price. The
	/// name is used as the in-app key, the upgrade name and the registration path. The upgrade is
	/// registered under "BuildingUpgrades/" + name and added to the store.
	/// </summary>
	static T Upgrade<T>(string name, FarmBuildingUpgrade.FarmBuildingUpgradeTypes type, float level1, float level2, int price) where T : FarmBuildingUpgrade
	{
		T u = Asset<T>(name);
		u.inappKey = u.upgradeName = name;
		u.upgradeType = type;
		u.upgradeLevels = new FarmBuildingUpgrade.FarmBuildingUpgradeLevel[2];
		for (int i = 0; i < 2; i++) {
			u.upgradeLevels[i] = new FarmBuildingUpgrade.FarmBuildingUpgradeLevel();
			u.upgradeLevels[i].level = i + 1;
			u.upgradeLevels[i].value = i == 0 ? level1 : level2;
			u.upgradeLevels[i].price = price * (i + 1);
		}
		Resources.Register("BuildingUpgrades/" + name, u);
		store.Add(u);
		return u;
	}

	// A dealer box prefab: every GameObject, Text, Image and Button the box names, as its prefab holds them.
	static RectTransform Box<T>(string name) where T : MonoBehaviour
	{
		GameObject go = Child(prefabs, name);
		RectTransform rt = go.AddComponent<RectTransform>();
		// Each box asks its layout list for a height of 80.
		go.AddComponent<LayoutElement>().preferredHeight = 80f;
		T box = go.AddComponent<T>();
		// Type.GetFields() returns only public fields. A field gets a child named after it only if
		// it is a GameObject, or a Component type from UnityEngine.UI such as Text, Image or
		// Button. RectTransform is in UnityEngine, so a field of that type gets no child.
		foreach (FieldInfo f in typeof(T).GetFields()) {
			GameObject part = f.FieldType == typeof(GameObject) || f.FieldType.IsSubclassOf(typeof(Component)) && f.FieldType.Namespace == "UnityEngine.UI" ? Child(go, f.Name) : null;
			if (part == null) continue;
			part.AddComponent<RectTransform>();
			// Text fields also get a TextLocalization on the same child.
			if (f.FieldType == typeof(Text)) {
				f.SetValue(box, part.AddComponent<Text>());
				part.AddComponent<TextLocalization>();
			} else if (f.FieldType == typeof(GameObject)) {
				// Only a GameObject field called "button" gets a Button component; any other
				// GameObject field stays a bare child.
				if (f.Name == "button") part.AddComponent<Button>();
				f.SetValue(box, part);
			} else {
				// Any other UI type is added by its runtime type, so the component matches the
				// field it is stored in.
				f.SetValue(box, part.AddComponent(f.FieldType));
			}
		}
		return rt;
	}

	static T Trigger<T>(string name, FarmBuilding building, FarmProduct[] put, FarmProduct[] get) where T : BuildingTrigger
	{
		// Built inactive so the trigger component's Awake and OnEnable run only at SetActive,
		// after building and both lists are set. The lists are copies of the arrays, so callers
		// must pass arrays, not null.
		GameObject go = Inactive(name);
		go.AddComponent<BoxCollider>().isTrigger = true;
		T t = go.AddComponent<T>();
		t.building = building;
		t.productsPut = new List<FarmProduct>(put);
		t.productsGet = new List<FarmProduct>(get);
		go.SetActive(true);
		return t;
	}

	static GameObject Panel(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<RectTransform>();
		return go;
	}

	static partial void TradeScene()
	{
		GameController gc = GameController.getInstance();
		gc.buyGenericProductBox = buyBox;
		gc.sellGenericProductBox = sellBox;
		gc.economy.sellPoints.Add(grainBuyer);
		// The wheat price on the grain buyer starts at 0 every time the scene is set up.
		grainBuyer.sellProducts[0].currentPrice = 0f;

		// Drive-in: the barn unloads and loads by itself; the silo, the cowshed and the shop open the popup.
		Trigger<GenericTrigger>("SiloTrigger", silo, new[] { wheat, corn }, new[] { wheat, corn });
		GenericTrigger t = Trigger<GenericTrigger>("BarnTrigger", barn, new[] { hay }, new[] { wheatSeed, fertilizer });
		t.isShowGetPanel = t.isShowPutPanel = false;
		Trigger<GenericTrigger>("CowshedTrigger", cowshed, new FarmProduct[] { cow }, new FarmProduct[] { cow });
		// The shop has no put or get lists; isShop alone marks it.
		Trigger<GenericTrigger>("SeedShopTrigger", seedShop, new FarmProduct[0], new FarmProduct[0]).isShop = true;
		// This trigger has no building; it sells wheat through grainBuyer.
		Trigger<SilosExternalTrigger>("GrainBuyerTrigger", null, new[] { wheat }, new FarmProduct[0]).sellPoint = grainBuyer;
		// Each of these three triggers gets empty put and get lists and a one-product array
		// instead. The fertilizer one is tied to the barn, not to a shop.
		Trigger<BarnTrigger>("OldBarnTrigger", barn, new FarmProduct[0], new FarmProduct[0]).products = new[] { wheatSeed };
		Trigger<SeedTrigger>("OldSeedTrigger", barn, new FarmProduct[0], new FarmProduct[0]).products = new[] { fertilizer };
		Trigger<SilosTrigger>("OldSiloTrigger", silo, new FarmProduct[0], new FarmProduct[0]).products = new[] { wheat };

		// The building popup: the button to open it, the load (buy) and unload (sell) lists.
		GameObject ui = UIControl.GetInstance().gameObject;
		GameObject pop = Inactive("BuildingPopup");
		pop.AddComponent<RectTransform>();
		pop.AddComponent<Animator>();
		BuildingPopup popup = pop.AddComponent<BuildingPopup>();
		popup.noAnimalSpacePopup = Child(pop, "NoAnimalSpace").AddComponent<Animator>();
		// The button sits under the UI control's object, not the popup. It starts hidden and opens
		// the building through popup.OpenBuilding.
		popup.buildingButton = Panel(ui, "BuildingButton");
		popup.buildingButton.AddComponent<Button>().onClick.AddListener(popup.OpenBuilding);
		popup.buildingButton.SetActive(false);
		popup.genericBuy = Panel(pop, "Buy").AddComponent<UIGenericBuy>();
		popup.genericBuy.content = Panel(popup.genericBuy.gameObject, "Content");
		// The overlay prefab is built under prefabs, not under the popup.
		popup.genericBuy.combinedOverlayPrefab = Panel(prefabs, "CombinedOverlay").GetComponent<RectTransform>();
		popup.genericSell = Panel(pop, "Sell").AddComponent<UIGenericSell>();
		popup.genericSell.content = Panel(popup.genericSell.gameObject, "Content");
		popup.genericSell.noContent = Child(popup.genericSell.gameObject, "NoContent");
		// The buy list starts shown and the sell list hidden.
		popup.genericSell.gameObject.SetActive(false);
		UIAdditionalBuy addBuy = Panel(pop, "BuyAdditional").AddComponent<UIAdditionalBuy>();
		addBuy.itemPrefab = buyAdditionalBox;
		// Both additional lists are bound to the silo and offer only wheat, tied to the wheatTrade
		// upgrade. Both start hidden.
		addBuy.building = silo;
		UIAdditionalSell addSell = Panel(pop, "SellAdditional").AddComponent<UIAdditionalSell>();
		addSell.itemPrefab = sellAdditionalBox;
		addSell.building = silo;
		UIAdditionalBuy.ProductData bd = new UIAdditionalBuy.ProductData();
		bd.product = wheat;
		bd.upgrade = wheatTrade;
		addBuy.productsData.Add(bd);
		UIAdditionalSell.ProductData sd = new UIAdditionalSell.ProductData();
		sd.product = wheat;
		sd.upgrade = wheatTrade;
		addSell.productsData.Add(sd);
		addBuy.gameObject.SetActive(false);
		addSell.gameObject.SetActive(false);
		// Activated last, so BuildingPopup wakes with every list and button already assigned.
		pop.SetActive(true);

		// The newspaper and two map sell points: one pays now, one an hour and a half later.
		GameObject paper = Inactive("Newspaper");
		NewspaperActivator news = paper.AddComponent<NewspaperActivator>();
		news.newspaper = paper.AddComponent<Animator>();
		news.headline = UIText(paper, "Headline");
		paper.SetActive(true);
		for (int i = 0; i < 2; i++) {
			GameObject point = Inactive("GoodsBox" + i);
			MapGoodsBox goods = goodsBoxes[i] = point.AddComponent<MapGoodsBox>();
			// Box 0 gets distanceLevel 0 and box 1 gets distanceLevel 1; each lists only wheat,
			// with its own Price and localized Time texts.
			goods.distanceLevel = i;
			goods.time = UIText(point, "Time");
			goods.time.gameObject.AddComponent<TextLocalization>();
			MapGoodsBox.MapGoods g = new MapGoodsBox.MapGoods();
			g.product = wheat;
			g.price = UIText(point, "Price");
			goods.goods = new MapGoodsBox.MapGoods[] { g };
		}
	}
}
