/*
 * Sends the player's actions to the server as commands and carries them out there. Each CallCmd
 * method first needs an active client. On the host it calls the Cmd method directly; otherwise it
 * writes a header, the command hash, this object's netId and the arguments into a NetworkWriter.
 * The static constructor registers one InvokeCmd reader per hash, which reads the arguments back
 * in the same order and runs the Cmd on the server. The commands change coins, building stock,
 * vehicle cargo and fuel, vehicle authority and the player's SyncVars. When the local player
 * starts, it registers itself, sends its name and colour, and on a client asks for every field's
 * plant state.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

// The network side of a player (beside Player on the player prefab): starts the player, and runs on the server
// what its client asks: vehicle authority, coins, trade, building stock, cargo, farm-wide prefs and field state.
public class MgNetworkPlayer : NetworkBehaviour {
	/// <summary>
	/// Set only in OnStartLocalPlayer, so it stays null until the local player has started.
	/// </summary>
	private static MgNetworkPlayer _instance;
	/// <summary>
	/// Set only when the local player starts on the server, that is, on the host.
	/// </summary>
	public static MgNetworkPlayer _serverPlayerInstance;

	public delegate void PurchaseAction(Inapp item);
	public static event PurchaseAction OnPurchaseSucces;
	public static event PurchaseAction OnPurchaseFailed;

	[SyncVar]
	public string playerName = "";
	[SyncVar]
	public int playerColor;

	/// <summary>
	/// The item of the latest BuyItem call. The wallet's answer arrives by SendMessage during that
	/// call, so the matching purchase event gets this item.
	/// </summary>
	private Inapp buying;

	/// <summary>
	/// Command hashes, set in the static constructor. Each writer in a CallCmd and its registered
	/// InvokeCmd must use the same value.
	/// </summary>
	private static int kCmdCmdEnterVehicle;
	private static int kCmdCmdAddCoins;
	private static int kCmdCmdSellCrops;
	private static int kCmdCmdAddProductToBuilding;
	private static int kCmdCmdTransferFromVehicleToBuilding;
	private static int kCmdCmdTransferFromBuildingToVehicle;
	private static int kCmdCmdGetFuelFromBuilding;
	private static int kCmdCmdSaveVehicles;
	private static int kCmdCmdRequestFieldData;
	private static int kCmdCmdSetPlayer;

	// The local player's.
	public static MgNetworkPlayer GetInstance() {
		return _instance;
	}

	// The host's player; a game joined as a client plays the host in this process, so its own player stands in.
	public static MgNetworkPlayer GetServerPlayerInstance() {
		return _serverPlayerInstance != null ? _serverPlayerInstance : _instance;
	}

	public override void OnStartClient() {
		// The local player starts in OnStartLocalPlayer instead, so StartPlayer runs once for each
		// player object.
		if (!isLocalPlayer) {
			StartPlayer();
		}
	}

	public override void OnStartLocalPlayer() {
		_instance = this;
		// SyncVars travel only from the server: the player's own name and colour go there by command.
		CallCmdSetPlayer(PlayerPrefs.GetString("PlayerName", ""), PlayerPrefs.GetInt("PlayerColorNumber"));
		if (isServer) {
			_serverPlayerInstance = this;
			// The host already holds the plant state, so its fields count as initialised without
			// waiting for any data.
			if (Fields.GetInstance() != null) {
				foreach (Field f in Fields.GetInstance().fields) {
					f.fieldsInited = true;
				}
			}
		}
		StartPlayer();
		// Only a joining client lacks plant state; it asks the server for it after its player has
		// been set up.
		if (!isServer) {
			CallCmdRequestFieldData();
		}
	}

	void StartPlayer() {
		// Links the Player back to this object before Init, then announces the player to
		// EventsManager.
		Player player = GetComponent<Player>();
		player.networkPlayer = this;
		player.Init(isLocalPlayer);
		EventsManager.GetInstance().NetworkPlayerStarted(this);
	}

	static FarmBuilding[] Buildings {
		// An index into this array names a building in every stock command, so host and clients
		// must hold the buildings in the same order.
		get { return ((MgNetworkManager)NetworkManager.singleton).buildings; }
	}

	static BuildingProduct GetBuildingProduct(int buildingIndex, int productIndex) {
		return Buildings[buildingIndex].buildingProducts[productIndex];
	}

	static T FindLocal<T>(uint netId) where T : Component {
		GameObject go = ClientScene.FindLocalObject(new NetworkInstanceId(netId));
		// Returns null when no object has that net id, and the Cmd methods then do nothing.
		return go == null ? null : go.GetComponent<T>();
	}

	// Vehicle authority

	public void CallCmdEnterVehicle() {
		Player player = GetComponent<Player>();
		Vehicle vehicle = player.activeVehicle;
		// Without an active vehicle or an active client, nothing is sent and the player does not
		// enter.
		if (vehicle == null || !ClientActive("CmdEnterVehicle")) {
			return;
		}
		// The host runs the command directly instead of sending it over the network.
		if (isServer) {
			CmdEnterVehicle(vehicle.gameObject);
		} else {
			NetworkWriter writer = CmdWriter(kCmdCmdEnterVehicle);
			writer.Write(vehicle.gameObject);
			SendCommandInternal(writer, 0, "CmdEnterVehicle");
		}
		// The local player enters at once, without waiting for the server to hand over authority.
		player.EnterVehicle();
		EventsManager.GetInstance().EnterVehicle(vehicle);
	}

	[Command]
	public void CmdEnterVehicle(GameObject vehObject) {
		GetAuthority(vehObject);
		// Each connected implement is taken over too; destroyed (null) entries are skipped.
		foreach (FarmEquipment child in vehObject.GetComponent<Vehicle>().connectedChildren) {
			if (child != null) {
				GetAuthority(child.gameObject);
			}
		}
	}

	public void EnterVehicle() {
		CallCmdEnterVehicle();
	}

	public void GetAuthority(GameObject go) {
		NetworkIdentity ni = go.GetComponent<NetworkIdentity>();
		// Nothing changes when the object has no NetworkIdentity or this connection already owns
		// it.
		if (ni == null || ni.clientAuthorityOwner == connectionToClient) {
			return;
		}
		// Any current owner is removed first, so the object passes to this player's connection.
		if (ni.clientAuthorityOwner != null) {
			ni.RemoveClientAuthority(ni.clientAuthorityOwner);
		}
		ni.AssignClientAuthority(connectionToClient);
	}

	public void RemoveAuthority(GameObject go) {
		NetworkIdentity ni = go.GetComponent<NetworkIdentity>();
		// Only authority held by this connection is released; another player's stays in place.
		if (ni != null && ni.clientAuthorityOwner != null && ni.clientAuthorityOwner == connectionToClient) {
			ni.RemoveClientAuthority(connectionToClient);
		}
	}

	void CallCmdSetPlayer(string name, int color) {
		if (!ClientActive("CmdSetPlayer")) return;
		if (isServer) { CmdSetPlayer(name, color); return; }
		NetworkWriter writer = CmdWriter(kCmdCmdSetPlayer);
		writer.Write(name);
		// The int is cast to uint for packing and back with ReadInt, so a negative value comes
		// through unchanged.
		writer.WritePackedUInt32((uint)color);
		SendCommandInternal(writer, 0, "CmdSetPlayer");
	}

	[Command]
	public void CmdSetPlayer(string name, int color) {
		// Set on the server, so the new values reach every client as SyncVars.
		playerName = name;
		playerColor = color;
	}

	// Coins and trade

	public void CallCmdAddCoins(int coins) {
		if (!ClientActive("CmdAddCoins")) return;
		if (isServer) { CmdAddCoins(coins); return; }
		NetworkWriter writer = CmdWriter(kCmdCmdAddCoins);
		// A negative amount takes coins away and travels through the same cast.
		writer.WritePackedUInt32((uint)coins);
		SendCommandInternal(writer, 0, "CmdAddCoins");
	}

	[Command]
	public void CmdAddCoins(int coins) {
		// Runs on the server, so the host's wallet for its current slot is the one changed.
		MGPaymentSystem.getInstance().addCoins(coins);
	}

	public void CallCmdSellCrops(int coins) {
		if (!ClientActive("CmdSellCrops")) return;
		if (isServer) { CmdSellCrops(coins); return; }
		NetworkWriter writer = CmdWriter(kCmdCmdSellCrops);
		writer.WritePackedUInt32((uint)coins);
		SendCommandInternal(writer, 0, "CmdSellCrops");
	}

	[Command]
	public void CmdSellCrops(int coins) {
		MGPaymentSystem.getInstance().addCoins(coins);
	}

	// Paid at the price the sell box shows.
	public void Sell(Vehicle v, FarmProduct p, int units) {
		// Pays for what RemoveCargo reports as removed, not for the units asked. Example: 25
		// removed at sellCoinPrice 40 with unit_pack 10 pays 25 * 40 / 10 = 100; integer division
		// drops the remainder, so 3 units pay 12.
		int removed = v.RemoveCargo(p.path, units);
		MGPaymentSystem.getInstance().addCoins(removed * p.sellCoinPrice / p.unit_pack);
	}

	public void SellVehicle(FarmVehicle v) {
		FarmEquipment sold = null;
		// A match that is not being driven ends the search; when every match is being driven, the
		// last one found is sold.
		foreach (FarmEquipment fe in VehiclesManager.GetInstance().allEquipment) {
			if (fe.vehicleObject == v) {
				sold = fe;
				CarUserControl user = fe.GetComponent<CarUserControl>();
				if (user == null || !user.isCurrent) {
					break;
				}
			}
		}
		// Only a vehicle of the model found and removed is paid for.
		if (sold == null) {
			return;
		}
		MGPaymentSystem.getInstance().addCoins(v.sellPrice);
		// One fewer of this model is owned.
		v.quantity--;
		// At once, so that the save right after the sale leaves it out.
		NetworkServer.UnSpawn(sold.gameObject);
		DestroyImmediate(sold.gameObject);
		EventsManager.GetInstance().SellVehicle(v);
	}

	// The wallet charges quantity * coinPrice * multiplier (a negative quantity credits) and answers by message.
	public void BuyItem(Inapp item, int quantity, int vehNetId, float multiplier = 1f) {
		// Must be set before buyItem, which sends purchaseSuccessful or purchaseFailed to this
		// object before it returns.
		buying = item;
		// vehNetId goes on to the item's PurchaseSuccessful or PurchaseFailed as its vehicle id.
		MGPaymentSystem.getInstance().buyItem(item, quantity, gameObject, vehNetId, multiplier);
	}

	/// <summary>
	/// Called by name through SendMessage from the wallet, so the method name has to stay the same.
	/// </summary>
	void purchaseSuccessful() {
		if (OnPurchaseSucces != null) {
			OnPurchaseSucces(buying);
		}
	}

	void purchaseFailed() {
		if (OnPurchaseFailed != null) {
			OnPurchaseFailed(buying);
		}
	}

	// Building stock

	public void CallCmdAddProductToBuilding(int buildingIndex, int productIndex, int amount) {
		if (!ClientActive("CmdAddProductToBuilding")) return;
		if (isServer) { CmdAddProductToBuilding(buildingIndex, productIndex, amount); return; }
		NetworkWriter writer = CmdWriter(kCmdCmdAddProductToBuilding);
		writer.WritePackedUInt32((uint)buildingIndex);
		writer.WritePackedUInt32((uint)productIndex);
		writer.WritePackedUInt32((uint)amount);
		SendCommandInternal(writer, 0, "CmdAddProductToBuilding");
	}

	[Command]
	public void CmdAddProductToBuilding(int buildingIndex, int productIndex, int amount) {
		// The amount is added as given, so a negative amount lowers the stock.
		GetBuildingProduct(buildingIndex, productIndex).amount += amount;
	}

	public void TransferFromVehicleToBuilding(Vehicle v, FarmBuilding b, FarmProduct p, int units, bool save = false) {
		// Turns the building and product into indices; if either is not found, nothing is sent.
		int buildingIndex = Array.IndexOf(Buildings, b);
		int productIndex = b.buildingProducts.IndexOf(b.GetProduct(p));
		if (buildingIndex != -1 && productIndex != -1) {
			CallCmdTransferFromVehicleToBuilding(v.netId.Value, buildingIndex, productIndex, units, save);
		}
	}

	public void TransferFromBuildingToVehicle(Vehicle v, FarmBuilding b, FarmProduct p, int units, bool save = false) {
		int buildingIndex = Array.IndexOf(Buildings, b);
		int productIndex = b.buildingProducts.IndexOf(b.GetProduct(p));
		if (buildingIndex != -1 && productIndex != -1) {
			CallCmdTransferFromBuildingToVehicle(v.netId.Value, buildingIndex, productIndex, units, save);
		}
	}

	public void CallCmdTransferFromVehicleToBuilding(uint vehNetId, int buildingIndex, int productIndex, int units, bool save = false) {
		if (!ClientActive("CmdTransferFromVehicleToBuilding")) return;
		if (isServer) { CmdTransferFromVehicleToBuilding(vehNetId, buildingIndex, productIndex, units, save); return; }
		NetworkWriter writer = StockWriter(kCmdCmdTransferFromVehicleToBuilding, vehNetId, buildingIndex, productIndex, units, save);
		SendCommandInternal(writer, 0, "CmdTransferFromVehicleToBuilding");
	}

	[Command]
	public void CmdTransferFromVehicleToBuilding(uint vehNetId, int buildingIndex, int productIndex, int units, bool save) {
		// A vehicle id unknown on the server ends the command, and no save is made.
		FarmEquipment veh = FindLocal<FarmEquipment>(vehNetId);
		if (veh == null) return;
		BuildingProduct bp = GetBuildingProduct(buildingIndex, productIndex);
		// The stock grows only by what RemoveCargo reports as removed, so a vehicle carrying less
		// than units hands over only what it has.
		bp.amount += veh.RemoveCargo(bp.farmProduct.path, units);
		if (save) SaveVehicles();
	}

	public void CallCmdTransferFromBuildingToVehicle(uint vehNetId, int buildingIndex, int productIndex, int units, bool save = false) {
		if (!ClientActive("CmdTransferFromBuildingToVehicle")) return;
		if (isServer) { CmdTransferFromBuildingToVehicle(vehNetId, buildingIndex, productIndex, units, save); return; }
		NetworkWriter writer = StockWriter(kCmdCmdTransferFromBuildingToVehicle, vehNetId, buildingIndex, productIndex, units, save);
		SendCommandInternal(writer, 0, "CmdTransferFromBuildingToVehicle");
	}

	[Command]
	public void CmdTransferFromBuildingToVehicle(uint vehNetId, int buildingIndex, int productIndex, int units, bool save) {
		FarmEquipment veh = FindLocal<FarmEquipment>(vehNetId);
		if (veh == null) return;
		BuildingProduct bp = GetBuildingProduct(buildingIndex, productIndex);
		// Limited by the stock: asking for 30 with 12 in stock moves 12. A request of zero or less
		// moves nothing but still saves when save is set.
		int n = Mathf.Min(units, bp.amount);
		if (n > 0) {
			bp.amount -= n;
			veh.AddCargo(bp.farmProduct, n);
		}
		if (save) SaveVehicles();
	}

	public void CallCmdGetFuelFromBuilding(uint vehNetId, int buildingIndex, int productIndex, int units, bool save = false) {
		if (!ClientActive("CmdGetFuelFromBuilding")) return;
		if (isServer) { CmdGetFuelFromBuilding(vehNetId, buildingIndex, productIndex, units, save); return; }
		NetworkWriter writer = StockWriter(kCmdCmdGetFuelFromBuilding, vehNetId, buildingIndex, productIndex, units, save);
		SendCommandInternal(writer, 0, "CmdGetFuelFromBuilding");
	}

	[Command]
	public void CmdGetFuelFromBuilding(uint vehNetId, int buildingIndex, int productIndex, int units, bool save) {
		Vehicle veh = FindLocal<Vehicle>(vehNetId);
		if (veh == null) return;
		BuildingProduct bp = GetBuildingProduct(buildingIndex, productIndex);
		int n = Mathf.Min(units, bp.amount);
		if (n > 0) {
			bp.amount -= n;
			// The fuel is capped at the vehicle's tank size while the stock drops by the full n.
			// Example: with 50 in a 60 tank and n = 20, the stock loses 20 and the fuel becomes
			// 60.
			veh.NetworkcurrentFuel = Mathf.Min(veh.currentFuel + n, veh.vehicleObject.fuel);
		}
		if (save) SaveVehicles();
	}

	public void CallCmdSaveVehicles() {
		if (!ClientActive("CmdSaveVehicles")) return;
		if (isServer) { CmdSaveVehicles(); return; }
		SendCommandInternal(CmdWriter(kCmdCmdSaveVehicles), 0, "CmdSaveVehicles");
	}

	[Command]
	public void CmdSaveVehicles() {
		SaveVehicles();
	}

	public void SaveVehicles() {
		// IO errors and all other exceptions go to ErrorEventsManager under separate titles and
		// are not rethrown, so a failed save does not break the command that asked for it.
		try {
			// Saved under the slot that is currently loaded.
			VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
		} catch (System.IO.IOException e) {
			ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error", e.Message + " in MgNetworkPlayer.SaveVehicles", e.StackTrace);
		} catch (Exception e) {
			ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error", e.Message + " in MgNetworkPlayer.SaveVehicles", e.StackTrace);
		}
	}

	public void BuildingCapacityChanged(int buildingIndex) {
		EventsManager.GetInstance().BuildingCapacityChanged(Buildings[buildingIndex]);
	}

	// Cargo, changed with the player's authority

	// One entry per product: more of a carried product adds to its entry.
	public void CargoAdd(CargoProduct cp, FarmEquipment fe) {
		// Entries are matched by product path. On a match the amounts are summed into cp itself,
		// which then overwrites that entry; an entry of 40 and cp of 15 give 55.
		for (int i = 0; i < fe.cargo.Count; i++) {
			if (fe.cargo[i].farmProductPath == cp.farmProductPath) {
				cp.amount += fe.cargo[i].amount;
				fe.CmdCargoSet(i, cp);
				return;
			}
		}
		fe.CmdCargoAdd(cp);
	}

	public void CargoSet(int index, CargoProduct cp, FarmEquipment fe) {
		fe.CmdCargoSet(index, cp);
	}

	// By product: the caller hands a changed copy of the entry.
	public void CargoRemove(CargoProduct cp, FarmEquipment fe) {
		for (int i = 0; i < fe.cargo.Count; i++) {
			if (fe.cargo[i].farmProductPath == cp.farmProductPath) {
				// The first entry with that path is removed whatever cp.amount holds, and clients
				// are told the capacity changed. Nothing happens when no entry matches.
				fe.cargo.RemoveAt(i);
				fe.RpcCapacityChanged();
				return;
			}
		}
	}

	// Farm-wide prefs, kept by the host; "currentSlot" in a key stands for the slot number, as SaveData stores them.

	static string SlotKey(string key) {
		// Example: with slot 2, "fieldcurrentSlot_5" becomes "field2_5".
		return key.Replace("currentSlot", GameController.getInstance().currentSlot.ToString());
	}

	public void PrefGetInt(string key, out int value, out bool has) {
		key = SlotKey(key);
		has = MGPlayerPrefs.HasKey(key);
		// A missing key gives 0 with has set to false, so callers can tell a missing key from a
		// stored zero.
		value = has ? MGPlayerPrefs.GetInt(key) : 0;
	}

	public void PrefSetInt(string key, int value) {
		MGPlayerPrefs.SetInt(SlotKey(key), value);
	}

	public void PrefHasKey(string key, out bool has) {
		has = MGPlayerPrefs.HasKey(SlotKey(key));
	}

	[Command]
	public void CmdSetServerPrefInt(string key, int value) {
		// Runs on the server, so the value goes into the host's prefs under the host's current
		// slot.
		PrefSetInt(key, value);
	}

	// Fields

	// Runs the plant's Rpc at once, so that a tool does not act on the same cell again the next frame.
	public void SendFieldMsg(Field field, PlantObject plant, string rpcName, params string[] args) {
		// With a field, the plant is taken from that field's data at the plant's index; without
		// one, the given plant is used.
		PlantObject p = field != null ? field.data[plant.index] : plant;
		switch (rpcName) {
		// Arguments arrive as strings and are parsed here; text that is not a number throws a
		// FormatException.
		case "RpcSetStage": p.RpcSetStage(int.Parse(args[0])); break;
		case "RpcSetPlant": p.RpcSetPlant((Plants.PlantTypes)int.Parse(args[0])); break;
		case "RpcPlowPlant": p.RpcPlowPlant(); break;
		case "RpcSeedPlant": p.RpcSeedPlant(); break;
		case "RpcWindrowPlant": p.RpcWindrowPlant(); break;
		case "RpcHarvestPlant": p.RpcHarvestPlant(); break;
		case "RpcBalerPlant": p.RpcBalerPlant(); break;
		case "RpcFertilizePlant": p.RpcFertilizePlant(); break;
		// Takes three arguments: an int, then values cast to sbyte and to byte.
		case "RpcTedderPlant": p.RpcTedderPlant(int.Parse(args[0]), (sbyte)int.Parse(args[1]), (byte)int.Parse(args[2])); break;
		// "1" means true; any other string means false.
		case "RpcClearPlant": p.RpcClearPlant(args[0] == "1"); break;
		// An unknown message name only logs an error.
		default: Debug.LogError("SendFieldMsg: no plant message " + rpcName); break;
		}
	}

	// A part of a field's state: info = ((((quantity << 4 | type) << 4 | stage) << 1 | fertilized) << 1).
	public void FieldPartInit(int fieldIndex, int offset, uint[] times, int[] infos) {
		// Each field with a matching index is filled, and offset places this part within the
		// field's data.
		foreach (Field field in Fields.GetInstance().fields) {
			if (field.index != fieldIndex) continue;
			for (int j = 0; j < times.Length; j++) {
				PlantObject p = field.data[offset + j];
				int info = infos[j];
				p.plantTime = times[j];
				// Bit 0 is not read; bit 1 is fertilized, bits 2-5 the stage, bits 6-9 the type,
				// and bit 10 upward the quantity. Example: 1610 = 1<<10 | 9<<6 | 2<<2 | 1<<1 gives
				// quantity 1, type 9, stage 2 and fertilized.
				p.isFertilized = ((info >> 1) & 1) == 1;
				p.plantStage = (byte)((info >> 2) & 15);
				// The mask limits the type to 0 through 15 before the cast to sbyte.
				p.plantType = (sbyte)((info >> 6) & 15);
				p.quantity = (byte)(info >> 10);
				p.UpdateRender();
			}
			// Only the part that reaches the end of data marks the field as initialised.
			if (offset + times.Length >= field.data.Length) {
				field.fieldsInited = true;
			}
		}
	}

	void CallCmdRequestFieldData() {
		if (!ClientActive("CmdRequestFieldData")) return;
		if (isServer) { CmdRequestFieldData(); return; }
		SendCommandInternal(CmdWriter(kCmdCmdRequestFieldData), 0, "CmdRequestFieldData");
	}

	// The server sends a joining player every field's plants (Field.SetPlants calls its FieldPartInit).
	[Command]
	void CmdRequestFieldData() {
		// Without a Fields object there is nothing to send.
		if (Fields.GetInstance() == null) return;
		foreach (Field field in Fields.GetInstance().fields) {
			if (field.data == null || field.data.Length == 0) {
				// An empty field has no parts to send, so the server marks it initialised
				// directly.
				field.fieldsInited = true;
			} else {
				// This player's object is passed as the target, so the parts go to the player who
				// asked.
				field.SetPlants(field.data, gameObject);
			}
		}
	}

	// Weaver form

	bool ClientActive(string cmdName) {
		// Sending needs a running client, which the host also has; without one the call is logged
		// and dropped.
		if (!NetworkClient.active) {
			Debug.LogError("Command function " + cmdName + " called on server.");
			return false;
		}
		return true;
	}

	NetworkWriter CmdWriter(int cmdHash) {
		NetworkWriter writer = new NetworkWriter();
		// Two shorts, 0 then 5, come before the hash and netId; every InvokeCmd reads its
		// arguments directly after them.
		writer.Write((short)0);
		writer.Write((short)5);
		writer.WritePackedUInt32((uint)cmdHash);
		// The netId tells the server which player object should run the command.
		writer.Write(GetComponent<NetworkIdentity>().netId);
		return writer;
	}

	NetworkWriter StockWriter(int cmdHash, uint vehNetId, int buildingIndex, int productIndex, int units, bool save) {
		NetworkWriter writer = CmdWriter(cmdHash);
		// This order must match the reads in each transfer InvokeCmd: vehicle id, building,
		// product, units, save.
		writer.WritePackedUInt32(vehNetId);
		writer.WritePackedUInt32((uint)buildingIndex);
		writer.WritePackedUInt32((uint)productIndex);
		writer.WritePackedUInt32((uint)units);
		writer.Write(save);
		return writer;
	}

	static bool OnServer(string cmdName) {
		// Refuses the call when no server is running.
		if (!NetworkServer.active) {
			Debug.LogError("Command " + cmdName + " called on client.");
			return false;
		}
		return true;
	}

	static int ReadInt(NetworkReader reader) {
		// Undoes the (uint) cast used when the int was written.
		return (int)reader.ReadPackedUInt32();
	}

	protected static void InvokeCmdCmdEnterVehicle(NetworkBehaviour obj, NetworkReader reader) {
		if (OnServer("CmdEnterVehicle")) ((MgNetworkPlayer)obj).CmdEnterVehicle(reader.ReadGameObject());
	}

	protected static void InvokeCmdCmdAddCoins(NetworkBehaviour obj, NetworkReader reader) {
		if (OnServer("CmdAddCoins")) ((MgNetworkPlayer)obj).CmdAddCoins(ReadInt(reader));
	}

	protected static void InvokeCmdCmdSellCrops(NetworkBehaviour obj, NetworkReader reader) {
		if (OnServer("CmdSellCrops")) ((MgNetworkPlayer)obj).CmdSellCrops(ReadInt(reader));
	}

	protected static void InvokeCmdCmdAddProductToBuilding(NetworkBehaviour obj, NetworkReader reader) {
		// C# evaluates arguments from left to right, so these read building, product and amount in
		// the order they were written.
		if (OnServer("CmdAddProductToBuilding")) ((MgNetworkPlayer)obj).CmdAddProductToBuilding(ReadInt(reader), ReadInt(reader), ReadInt(reader));
	}

	protected static void InvokeCmdCmdTransferFromVehicleToBuilding(NetworkBehaviour obj, NetworkReader reader) {
		if (OnServer("CmdTransferFromVehicleToBuilding")) ((MgNetworkPlayer)obj).CmdTransferFromVehicleToBuilding(reader.ReadPackedUInt32(), ReadInt(reader), ReadInt(reader), ReadInt(reader), reader.ReadBoolean());
	}

	protected static void InvokeCmdCmdTransferFromBuildingToVehicle(NetworkBehaviour obj, NetworkReader reader) {
		if (OnServer("CmdTransferFromBuildingToVehicle")) ((MgNetworkPlayer)obj).CmdTransferFromBuildingToVehicle(reader.ReadPackedUInt32(), ReadInt(reader), ReadInt(reader), ReadInt(reader), reader.ReadBoolean());
	}

	protected static void InvokeCmdCmdGetFuelFromBuilding(NetworkBehaviour obj, NetworkReader reader) {
		if (OnServer("CmdGetFuelFromBuilding")) ((MgNetworkPlayer)obj).CmdGetFuelFromBuilding(reader.ReadPackedUInt32(), ReadInt(reader), ReadInt(reader), ReadInt(reader), reader.ReadBoolean());
	}

	protected static void InvokeCmdCmdSaveVehicles(NetworkBehaviour obj, NetworkReader reader) {
		if (OnServer("CmdSaveVehicles")) ((MgNetworkPlayer)obj).CmdSaveVehicles();
	}

	protected static void InvokeCmdCmdRequestFieldData(NetworkBehaviour obj, NetworkReader reader) {
		if (OnServer("CmdRequestFieldData")) ((MgNetworkPlayer)obj).CmdRequestFieldData();
	}

	protected static void InvokeCmdCmdSetPlayer(NetworkBehaviour obj, NetworkReader reader) {
		// The name comes first and then the colour, as CallCmdSetPlayer writes them.
		if (OnServer("CmdSetPlayer")) ((MgNetworkPlayer)obj).CmdSetPlayer(reader.ReadString(), ReadInt(reader));
	}

	/// <summary>
	/// Runs once before the type is first used and registers a reader for each command hash, so
	/// incoming commands reach their InvokeCmd.
	/// </summary>
	static MgNetworkPlayer() {
		kCmdCmdEnterVehicle = 1829360125;
		NetworkBehaviour.RegisterCommandDelegate(typeof(MgNetworkPlayer), kCmdCmdEnterVehicle, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdEnterVehicle));
		kCmdCmdAddCoins = -1306459387;
		NetworkBehaviour.RegisterCommandDelegate(typeof(MgNetworkPlayer), kCmdCmdAddCoins, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdAddCoins));
		kCmdCmdSellCrops = 607251834;
		NetworkBehaviour.RegisterCommandDelegate(typeof(MgNetworkPlayer), kCmdCmdSellCrops, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSellCrops));
		kCmdCmdAddProductToBuilding = -1945120093;
		NetworkBehaviour.RegisterCommandDelegate(typeof(MgNetworkPlayer), kCmdCmdAddProductToBuilding, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdAddProductToBuilding));
		kCmdCmdTransferFromVehicleToBuilding = 330485917;
		NetworkBehaviour.RegisterCommandDelegate(typeof(MgNetworkPlayer), kCmdCmdTransferFromVehicleToBuilding, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdTransferFromVehicleToBuilding));
		kCmdCmdTransferFromBuildingToVehicle = -702174411;
		NetworkBehaviour.RegisterCommandDelegate(typeof(MgNetworkPlayer), kCmdCmdTransferFromBuildingToVehicle, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdTransferFromBuildingToVehicle));
		kCmdCmdGetFuelFromBuilding = 1458266032;
		NetworkBehaviour.RegisterCommandDelegate(typeof(MgNetworkPlayer), kCmdCmdGetFuelFromBuilding, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdGetFuelFromBuilding));
		kCmdCmdSaveVehicles = -528917746;
		NetworkBehaviour.RegisterCommandDelegate(typeof(MgNetworkPlayer), kCmdCmdSaveVehicles, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSaveVehicles));
		kCmdCmdRequestFieldData = 981734569;
		NetworkBehaviour.RegisterCommandDelegate(typeof(MgNetworkPlayer), kCmdCmdRequestFieldData, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdRequestFieldData));
		kCmdCmdSetPlayer = 1573212048;
		NetworkBehaviour.RegisterCommandDelegate(typeof(MgNetworkPlayer), kCmdCmdSetPlayer, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetPlayer));
		NetworkCRC.RegisterBehaviour("MgNetworkPlayer", 0);
	}
}
