/*
 * Builds the farm's fields and field machinery: seed values, two field assets, the field tractor
 * and harvester with their hitch points, the tools and the bale prefabs. FieldAssets runs once,
 * after the core products and buildings exist. It builds every tool through ToolObject (asset,
 * root and hitch), ToolPrefab (working collider and tool component) and ToolAsset (asset read
 * back). FieldScene runs for each world. It hands the products, bale prefabs and brushes to
 * Plants, resets the field assets' cache, creates the field grids and LOD table, and places the
 * sale field's activator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// The fields and field tools: a field of 10 x 10 plant cells that the farm owns, one for sale, and the tools
// (bought in the store, hitched behind the tractor or in front of the harvester) with the products they use.
public static partial class World
{
	/// <summary>
	/// farmField is index 0 and unlocked. fieldForSale is index 1 and costs 5000 coins.
	/// </summary>
	public static FarmField farmField, fieldForSale;
	public static Field field, saleField;
	public static FarmCar fieldTractorAsset, harvesterAsset;
	public static FarmTool plough, seeder, ploughSeeder, sprayer, header, mower, windrower, tedder, loaderWagon, baler, baleLoader;
	public static GameObject strawBale, grassBale;
	/// <summary>
	/// Every tool shares this one pair of actions.
	/// </summary>
	static FarmVehicleAction activate, deactivate;

	static partial void FieldAssets()
	{
		// Wheat and grass seed differ only in production, 6 against 9. Fertilizer is given a
		// consumption value only.
		wheatSeed.production = 6;
		wheatSeed.consumption = 5;
		grassSeed.production = 9;
		grassSeed.consumption = 5;
		fertilizer.consumption = 5;
		farmField = Asset<FarmField>("Field_0");
		farmField.index = 0;
		farmField.unlocked = true;
		fieldForSale = Asset<FarmField>("Field_1");
		fieldForSale.index = 1;
		fieldForSale.coinPrice = 5000;
		activate = Asset<FarmVehicleAction>("Activate");
		activate.action = FarmVehicleAction.FarmBuildingActions.ACTIVATE;
		deactivate = Asset<FarmVehicleAction>("Deactivate");
		deactivate.action = FarmVehicleAction.FarmBuildingActions.DEACTIVATE;
		// Only the activate action points at its opposite.
		activate.deactivate = deactivate;

		// The tools carry what they load and gather; the field tractor carries nothing itself.
		fieldTractorAsset = Car("FieldTractor", FarmVehicle.FarmVehicleTypes.Tractor, 300, 30000, 300);
		GameObject tractor = VehiclePrefab(fieldTractorAsset);
		// The rear hitch is 3 m behind the tractor and the front hitch 3 m ahead. Connection
		// appends, so the tractor ends up with both.
		Connection(tractor, FarmEquipment.VehicleSlotType.BACK, -3f);
		Connection(tractor, FarmEquipment.VehicleSlotType.FRONT, 3f);
		harvesterAsset = Car("Harvester", FarmVehicle.FarmVehicleTypes.Harvester, 300, 30000, 300);
		// The harvester has its own capacity, while the field tractor keeps none.
		harvesterAsset.capacity = 8000;
		// The harvester gets a single slot, the front-harvester hitch.
		Connection(VehiclePrefab(harvesterAsset), FarmEquipment.VehicleSlotType.FRONT_HARVESTER, 3f);

		// Every tool costs 5000 coins, because ToolObject sets the price. Capacity is 0 for tools
		// that carry nothing.
		plough = ToolAsset(ToolPrefab<PlowTool>("Plough", FarmEquipment.VehicleSlotType.BACK, 0));
		seeder = ToolAsset(ToolPrefab<ToolSeeder>("Seeder", FarmEquipment.VehicleSlotType.BACK, 2000));
		ploughSeeder = ToolAsset(ToolPrefab<ToolSeederPlowing>("PloughSeeder", FarmEquipment.VehicleSlotType.BACK, 2000));
		ToolSprayer spray = ToolPrefab<ToolSprayer>("Sprayer", FarmEquipment.VehicleSlotType.BACK, 2000);
		// The sprayer draws fertilizer.
		spray.productToUse = fertilizer;
		// The nozzles' spray, on while the sprayer works.
		VehicleEffects.VehicleEffect nozzles = new VehicleEffects.VehicleEffect();
		nozzles.effectType = VehicleEffects.VehicleEffectTypes.PARTICLES;
		nozzles.action = activate;
		nozzles.goObject = Child(spray.gameObject, "Spray");
		// Emission starts off; the effect is tied to the activate action.
		nozzles.goObject.AddComponent<ParticleSystem>().enableEmission = false;
		// This is the FieldTool that ToolObject put on the same GameObject as the sprayer.
		FieldTool sprayTool = spray.GetComponent<FieldTool>();
		sprayTool.effectsScript = spray.gameObject.AddComponent<VehicleEffects>();
		sprayTool.effectsScript.effects = new VehicleEffects.VehicleEffect[] { nozzles };
		sprayer = ToolAsset(spray);
		ToolHarvester cut = ToolPrefab<ToolHarvester>("Header", FarmEquipment.VehicleSlotType.FRONT_HARVESTER, 0);
		// The header cuts wheat and corn into the silo.
		cut.currentPlantTypes = new Plants.PlantTypes[] { Plants.PlantTypes.WHEAT, Plants.PlantTypes.CORN };
		cut.cropContainer = silo;
		header = ToolAsset(cut);
		// The cut variable is reused for the mower: front slot, grass only, and no crop container.
		cut = ToolPrefab<ToolHarvester>("Mower", FarmEquipment.VehicleSlotType.FRONT, 0);
		cut.currentPlantTypes = new Plants.PlantTypes[] { Plants.PlantTypes.GRASS };
		mower = ToolAsset(cut);
		windrower = ToolAsset(ToolPrefab<ToolWindrower>("Windrower", FarmEquipment.VehicleSlotType.BACK, 0));
		ToolTedder ted = ToolPrefab<ToolTedder>("Tedder", FarmEquipment.VehicleSlotType.BACK, 0);
		GameObject sensor = Child(ted.gameObject, "TedderSensor");
		// The tedder's sensor sits 1 m behind the tool.
		sensor.transform.localPosition = new Vector3(0f, 0f, -1f);
		ted.tedderCol = sensor.AddComponent<ToolTedderCollider>();
		ted.tedderCol.parent = ted;
		sensor.AddComponent<BoxCollider>().isTrigger = true;
		FieldTool tool = ted.GetComponent<FieldTool>();
		// This rebuilds the array with ToolPrefab's Working collider still first and the sensor
		// second. The BoxCollider must already be on the sensor, or GetComponent returns null.
		tool.collidersLowered = new Collider[] { tool.collidersLowered[0], sensor.GetComponent<Collider>() };
		// Reads the asset the same way ToolAsset does, since the FieldTool is already at hand.
		tedder = (FarmTool)tool.vehicleObject;
		ToolGrassLoader loader = ToolPrefab<ToolGrassLoader>("LoaderWagon", FarmEquipment.VehicleSlotType.BACK, 20000);
		// The loader wagon is given the straw and hay products and a capacity of 20000.
		loader.straw = straw;
		loader.hay = hay;
		loaderWagon = ToolAsset(loader);
		ToolBaller bal = ToolPrefab<ToolBaller>("Baler", FarmEquipment.VehicleSlotType.BACK, 5000);
		bal.baleSpawnPosition = Child(bal.gameObject, "BaleStart").transform;
		bal.baleEndPosition = Child(bal.gameObject, "BaleEnd").transform;
		// A bale travels from BaleStart to BaleEnd, 2 m behind the baler.
		bal.baleEndPosition.localPosition = new Vector3(0f, 0f, -2f);
		baler = ToolAsset(bal);
		// The bale types are 0 for straw and 1 for grass.
		strawBale = BalePrefab("StrawBale", straw, 0);
		grassBale = BalePrefab("GrassBale", grass, 1);

		// The bale loader uses ToolObject directly, so it has no Working collider and no Tool
		// component.
		tool = ToolObject("BaleLoader", FarmEquipment.VehicleSlotType.BACK, 8);
		baleLoader = (FarmTool)tool.vehicleObject;
		CargoBaleShow show = tool.gameObject.AddComponent<CargoBaleShow>();
		// Eight show slots, the same number as the capacity given above.
		show.showElements = new GameObject[8];
		for (int i = 0; i < 8; i++) {
			show.showElements[i] = Child(tool.gameObject, "Bale" + i);
		}
		GameObject pick = Child(tool.gameObject, "Pickup");
		pick.AddComponent<BoxCollider>().isTrigger = true;
		BaleLoader bl = pick.AddComponent<BaleLoader>();
		bl.fieldTool = tool;
		bl.baleShow = show;
		bl.arm = Child(tool.gameObject, "Arm").transform;
		// The mover and the path are the same component.
		bl.mover = bl.path = pick.AddComponent<AnimationPath>();
		bl.path.points = new AnimationPoint[] { Child(pick, "Lift").AddComponent<AnimationPoint>(), Child(pick, "Load").AddComponent<AnimationPoint>() };
		bl.path.points[1].isLoadingPoint = true;
		// The second point, the loading point, sits 1 m above the pickup.
		bl.path.points[1].transform.localPosition = new Vector3(0f, 1f, 0f);
	}

	static void Connection(GameObject vehicle, FarmEquipment.VehicleSlotType slot, float z)
	{
		// The object's name comes from the enum's name, for example "ConnectionBACK".
		GameObject go = Child(vehicle, "Connection" + slot);
		go.transform.localPosition = new Vector3(0f, 0f, z);
		go.AddComponent<BoxCollider>().isTrigger = true;
		VehicleConnection c = go.AddComponent<VehicleConnection>();
		c.slotType = slot;
		c.dynamicAnchor = Child(go, "Anchor").transform;
		// Both anchors are the same transform.
		c.staticAnchor = c.dynamicAnchor;
		Vehicle v = vehicle.GetComponent<Vehicle>();
		// The existing array is copied into a list, the new connection is appended, and the list
		// goes back to an array. The List constructor throws if toolConnections is null.
		v.toolConnections = new List<VehicleConnection>(v.toolConnections) { c }.ToArray();
	}

	// A tool as its prefab holds it: the hitch collider first, then the working collider that is lowered.
	static FieldTool ToolObject(string name, FarmEquipment.VehicleSlotType slot, int capacity)
	{
		FarmTool asset = Asset<FarmTool>(name);
		asset.vehicleName = name;
		// A front-harvester slot makes a harvester add-on; every other slot makes a tractor
		// add-on.
		asset.vehicleType = slot == FarmEquipment.VehicleSlotType.FRONT_HARVESTER ? FarmVehicle.FarmVehicleTypes.HarvesterAdOn : FarmVehicle.FarmVehicleTypes.TractorAdOn;
		asset.resourcesPath = "Vehicles/" + name;
		asset.coinPrice = 5000;
		asset.capacity = capacity;
		// The same two actions are shown in the UI.
		asset.actions = new FarmVehicleAction[] { activate, deactivate };
		asset.uiActions = asset.actions;
		store.Add(asset);
		GameObject go = Child(prefabs, name);
		go.AddComponent<NetworkIdentity>();
		go.AddComponent<Rigidbody>().isKinematic = true;
		FieldTool tool = go.AddComponent<FieldTool>();
		tool.vehicleObject = asset;
		tool.mapIcon = vehicleIconPrefab.transform;
		tool.slotType = slot;
		tool.hasJoint = false;
		// The tool's own root serves as its connection anchor.
		tool.connectionAnchor = go.transform;
		GameObject hitch = Child(go, "Hitch");
		hitch.tag = "VehicleTool";
		hitch.AddComponent<BoxCollider>().isTrigger = true;
		Resources.Register(asset.resourcesPath, go);
		return tool;
	}

	static T ToolPrefab<T>(string name, FarmEquipment.VehicleSlotType slot, int capacity) where T : Tool
	{
		FieldTool tool = ToolObject(name, slot, capacity);
		GameObject work = Child(tool.gameObject, "Working");
		// The Working collider is the only lowered collider, and the tedder reads it at index 0.
		tool.collidersLowered = new Collider[] { work.AddComponent<BoxCollider>() };
		T t = tool.gameObject.AddComponent<T>();
		t.ps = tool.gameObject.AddComponent<ParticleSystem>();
		// The ToolCollider points back at the specific tool component, not at the FieldTool.
		work.AddComponent<ToolCollider>().parent = t;
		return t;
	}

	static FarmTool ToolAsset(Component tool)
	{
		// The cast holds for anything built by ToolObject. Any other vehicle asset would throw an
		// InvalidCastException.
		return (FarmTool)tool.GetComponent<FieldTool>().vehicleObject;
	}

	static GameObject BalePrefab(string name, FarmProduct product, int type)
	{
		GameObject go = Child(prefabs, name);
		go.tag = "Bale";
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<BoxCollider>();
		go.AddComponent<MeshRenderer>();
		Bale bale = go.AddComponent<Bale>();
		bale.farmProduct = product;
		bale.baleType = type;
		return go;
	}

	static partial void FieldScene()
	{
		// Finds the Plants object that BuildScene activated before calling this hook.
		Plants plants = Object.FindObjectOfType<Plants>();
		plants.wheat = wheat;
		plants.corn = corn;
		plants.grass = grass;
		plants.baleObject = strawBale;
		plants.grassBaleObject = grassBale;
		plants.drawMaterial = new Material((Shader)null);
		// The chained assignments share one texture: all four harvest-side brushes use this
		// straw-coloured one.
		plants.tedderBrush = plants.windrowBrush = plants.harvestBrush = plants.harvestGrassBrush = Brush(new Color(0.8f, 0.7f, 0.3f));
		plants.seedBrush = plants.growBrush = plants.growGrassBrush = plants.fertilizeBrush = Brush(new Color(0.2f, 0.6f, 0.1f));
		plants.plowedBrush = plants.emptyBrush = Brush(new Color(0.4f, 0.25f, 0.1f));

		// A new run of the game: the fields' unlock cache (not serialized) starts empty.
		SetField(farmField, "_cachedSlot", -1);
		SetField(fieldForSale, "_cachedSlot", -1);
		// A size of 10 gives 100 cells. The sale field below is 4 by 4, 16 cells, centred at x =
		// 40.
		field = FieldObject(farmField, new Vector3(0f, 0f, 30f), 10);
		// The scene field is marked unlocked directly, as well as its asset.
		field.isUnlocked = true;
		saleField = FieldObject(fieldForSale, new Vector3(40f, 0f, 30f), 4);
		Fields fields = Fields.GetInstance();
		// The fields array lists the owned field first, then the one for sale.
		fields.fields = new Field[] { field, saleField };
		// Plants are drawn farther away at a higher graphics quality.
		fields.qualitySettingsLOD = new Fields.qualityLOD[3];
		for (int q = 0; q < 3; q++) {
			fields.qualitySettingsLOD[q] = new Fields.qualityLOD();
			fields.qualitySettingsLOD[q].fieldLOD = new Fields.FieldLOD[] { new Fields.FieldLOD() };
			// The draw distances come out as 20, 40 and 60 for quality levels 0, 1 and 2.
			fields.qualitySettingsLOD[q].fieldLOD[0].distance = 20f * (q + 1);
		}

		GameObject sale = Inactive("FieldActivator_1");
		// The activator's trigger sits where the sale field sits.
		sale.transform.position = saleField.transform.position;
		sale.AddComponent<BoxCollider>().isTrigger = true;
		sale.AddComponent<FieldActivator>().field = fieldForSale;
		sale.SetActive(true);
	}

	static Texture2D Brush(Color color)
	{
		Texture2D t = new Texture2D(4, 4);
		for (int i = 0; i < 16; i++) {
			// Index i fills column i % 4 and row i / 4, so i = 5 paints pixel (1, 1); 16 steps
			// cover the 4 by 4 texture.
			t.SetPixel(i % 4, i / 4, color);
		}
		return t;
	}

	// A square field of size x size cells, 1 m apart, numbered column by column as Field.FindNearestData searches them.
	static Field FieldObject(FarmField asset, Vector3 center, int size)
	{
		GameObject go = Inactive("Field_" + asset.index);
		go.tag = "Field_AI";
		go.transform.position = center;
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<MeshRenderer>();
		Field f = go.AddComponent<Field>();
		f.index = asset.index;
		f.fieldObject = asset;
		f.fieldWidth = f.fieldHeight = size;
		f.defaultQuantity = 1;
		f.texture = new RenderTexture(64, 64, 0);
		f.ctrlTexture = new Texture2D(64, 64);
		// Each cell gets its own PlantObject.
		f.data = new PlantObject[size * size];
		for (int i = 0; i < f.data.Length; i++) {
			PlantObject p = new PlantObject();
			// The ushort index holds any size up to 256, which is 65536 cells.
			p.index = (ushort)i;
			// size / 2 is integer division. Each column shares one x, and z runs through the rows.
			// For the field at (0, 0, 30) with size 10, cell 13 lands at x = 0 - 5 + 1 = -4 and z
			// = 30 - 5 + 3 = 28. Offsets run from -5 to 4, so an even-sized square lies half a
			// cell toward negative x and z.
			p.position = new Vector2(center.x - size / 2 + i / size, center.z - size / 2 + i % size);
			p.currentField = f;
			f.data[i] = p;
		}
		// The field is activated only after its data array is filled.
		go.SetActive(true);
		return f;
	}
}
