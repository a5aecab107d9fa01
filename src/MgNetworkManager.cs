/*
 * Extends Unity's networking manager so the host must approve remote players, and so clients build
 * farm vehicles from Resources prefabs. Local connections get a player at once. Remote ones
 * trigger analytics, a push of equipment save data and an approval panel named after the
 * connection id, which is also kept in pendingConnections. The panel's approve or reject callback
 * then spawns the player or closes the link. A disconnect clears the pending entry and its panel,
 * then hands the client's owned objects back to the server. mPlayers tracks spawned player objects
 * and is cleared whenever a server starts.
 */
using UnityEngine;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Networking;
using System.Collections.Generic;

public class MgNetworkManager : NetworkManager {
	/// <summary>
	/// Filled lazily by GetInstance; until an object named "NetworkManager" carrying this component
	/// exists, every call searches the scene again and returns null.
	/// </summary>
	private static MgNetworkManager _instance = null;
	private List<GameObject> mPlayers = new List<GameObject>();

	/// <summary>
	/// Returns the live list rather than a copy, so callers that edit it change the manager's own
	/// tracking.
	/// </summary>
	public List<GameObject> PlayerObjects
	{
		get 
		{
			return mPlayers;
		}
	}

	public Transform approveWindowLocation;
	public UIConnectionApprouvePanel ucap;
	public FarmBuilding[] buildings;

	public static MgNetworkManager GetInstance()
	{
		if (_instance == null) {
			GameObject go = GameObject.Find ("NetworkManager");
			if (go != null) {
				_instance = go.GetComponent<MgNetworkManager> ();

			}

		}
		return _instance;
  	}
		
	/// <summary>
	/// Ids of remote connections that still have an approval panel open; the panel is named
	/// "Approve" plus this id so a disconnect can find it.
	/// </summary>
	List<int> pendingConnections = new List<int>();

	public delegate void SendConnection(NetworkConnection conn, short pcid);

	public List<FarmVehicle> farmEquipmentSpawn = new List<FarmVehicle>();

	public void OnEnable()
	{
		// One handler is registered per asset id, so server spawns of these vehicles are built by
		// SpawnEquipment; entries added later are not covered until OnEnable runs again.
		foreach(FarmVehicle fv in farmEquipmentSpawn)
		{
			ClientScene.RegisterSpawnHandler(fv.assetId, SpawnEquipment, UnSpawnEquipment);
		}
	}

	/// <summary>
	/// A custom spawn handler function
	/// 'position' will be the position value that was passed to NetworkServer.Spawn()
	/// 'assetId' will be the asset Id that was passed to NetworkServer.Spawn()
	/// Return a GameObject with the initial position and rotation, but no parent, etc
	/// </summary>
	public GameObject SpawnEquipment(Vector3 position, NetworkHash128 assetId)
	{
		// The first entry whose assetId matches wins; an id with no entry yields null.
		foreach(FarmVehicle fv in farmEquipmentSpawn)
		{
			if(assetId.Equals(fv.assetId))
			{
				// The prefab is loaded by path on every spawn and instantiated with identity
				// rotation, not the server's rotation.
				GameObject go = Resources.Load(fv.resourcesPath, typeof(GameObject)) as GameObject;
				FarmEquipment fe = go.GetComponent<FarmEquipment>();
				return Object.Instantiate(go, position, Quaternion.identity);
			}
		}




		return null;
	}

	/// <summary>
	/// A custom un-spawn handler function
	/// 'spawned' is the game object that was created by the spawn handler
	/// </summary>
	public void UnSpawnEquipment(GameObject spawned)
	{
		GameObject.Destroy(spawned);
	}

	public override void OnStopClient()
	{
		GameController.getInstance ().Disconnect (false);

		if (GameController.getInstance ().menuCanvas != null) {
			GameController.getInstance ().menuCanvas.GetComponent<UIMenuPanels> ().Show ();
		}
		// The menu is shown before the base shutdown, and menuCanvas is cleared afterwards, so a
		// second stop skips the Show.
		base.OnStopClient ();
		GameController.getInstance ().menuCanvas = null;
	}

	public override void OnServerDisconnect(NetworkConnection conn)
	{		
		// A remote client that leaves before approval loses its pending id and its panel.
		if (pendingConnections.Contains (conn.connectionId)) {
			pendingConnections.Remove (conn.connectionId);
			Transform panel = approveWindowLocation.Find ("Approve" + conn.connectionId);
			if (panel != null) {
				Destroy (panel.gameObject);
			}
		}

		if (conn.clientOwnedObjects != null) 
		{
			HashSet<NetworkInstanceId> objects = conn.clientOwnedObjects;
			// objects refers to the connection's own set, so removing the local player's netId
			// here also removes it from conn.clientOwnedObjects.
			objects.Remove (MgNetworkPlayer.GetInstance().netId);
			// The loop walks a copied array, so changes to the set during authority removal do not
			// affect it.
			NetworkInstanceId[] objectsToestroy = new NetworkInstanceId[objects.Count];
			objects.CopyTo (objectsToestroy);
			for (int i = 0; i < objectsToestroy.Length; i++) 
			{

				GameObject gameobject = ClientScene.FindLocalObject (new NetworkInstanceId(objectsToestroy [i].Value));
				if (gameobject != null) {
					NetworkIdentity ni = gameobject.GetComponent<NetworkIdentity> ();
					if (ni != null) {
						Vehicle v = gameobject.GetComponent<Vehicle> ();
						if (v != null) {
							v.StopVehicle ();
						}

						NetworkConnection nc = ni.clientAuthorityOwner;
						if (nc != null) {
							// Non-player objects return to server authority and get fresh
							// observers, so they stay in the world; player objects are only
							// dropped from mPlayers before the base handler runs.
							if(ni.GetComponent<MgNetworkPlayer>() == null)
							{
								ni.RemoveClientAuthority (ni.clientAuthorityOwner);
								ni.RebuildObservers (false);
							}
							else
							{
								mPlayers.Remove (ni.gameObject);
							}
						}
					}
				}
			}
		}
		base.OnServerDisconnect (conn);
	}

	public override void OnStartHost()
	{
		base.OnStartHost ();

	}

	public override void OnServerConnect(NetworkConnection conn)
	{
		base.OnServerConnect (conn);
	}

	public override void OnClientConnect(NetworkConnection conn)
	{
		base.OnClientConnect (conn);
	}

	public override void OnStartServer()
	{
		if (mPlayers != null) {
			mPlayers.Clear ();
		} else {
			mPlayers = new List<GameObject> ();
		}
		base.OnStartServer ();
	}

	public override void OnStopServer()
	{
		
		GameController.getInstance().menuCanvas.GetComponent<UIMenuPanels>().Show();
	}

	public void OnClientDisconnect(NetworkConnection conn)
	{
		
	}

	void SpawnPlayer(NetworkConnection conn, short playerControllerId)
	{
		GameObject spawned = Instantiate(base.playerPrefab);
		// The start position comes from GameController's default player data, and the object joins
		// mPlayers only after the server registers it.
		spawned.transform.position = GameController.getInstance().GetDefault().player.getPosition();
		NetworkServer.AddPlayerForConnection(conn, spawned, playerControllerId);
		mPlayers.Add (spawned);
	}

	public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
	{

		// The host's own client arrives as one of these addresses and spawns at once; any other
		// address goes through approval.
		if (conn.address == "localServer" || conn.address == "localClient" || conn.address == "127.0.0.1") {
			SpawnPlayer (conn, playerControllerId);
		} else {
			
			MGAnalytics.getInstance().LogEvent("Game", "Multiplayer Join Request", 1);
			if(NetworkServer.active)
			{
				// Scene objects are spawned and each equipment's save data is pushed before
				// approval, so the joining client sees the current state.
				NetworkServer.SpawnObjects ();
				foreach (FarmEquipment fe in VehiclesManager.GetInstance().allEquipment) {
					fe.UpdateSaveData ();
					fe.CmdSetSaveData();
				}
			}

			// A repeated add-player request for the same connection reuses the open panel instead
			// of creating a second one.
			if (pendingConnections.Contains (conn.connectionId) == false) {
				pendingConnections.Add (conn.connectionId);
				UIConnectionApprouvePanel panel = Instantiate (ucap);
				panel.name = "Approve" + conn.connectionId;
				panel.transform.SetParent (approveWindowLocation);
				panel.transform.localPosition = Vector3.zero;
				panel.transform.localScale = Vector3.one;
				panel.InitPanel (conn, playerControllerId, ConnectionApproved, ConnectionReject);

				// Anchors and offsets are copied from the ucap template, so the instance keeps the
				// template's layout after being re-parented.
				RectTransform pRect = panel.GetComponent<RectTransform> ();
				RectTransform uRect = ucap.GetComponent<RectTransform> ();

				pRect.anchorMax = uRect.anchorMax;
				pRect.anchorMin = uRect.anchorMin;
				pRect.offsetMax = uRect.offsetMax;
				pRect.offsetMin = uRect.offsetMin;
			}
		}
	}

	public override void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
	{
		mPlayers.Remove (player.gameObject);
		base.OnServerRemovePlayer (conn, player);
	}

	public void ConnectionApproved(NetworkConnection conn, short playerControllerId)
	{
		MGAnalytics.getInstance ().LogEvent ("Game", "Multiplayer Join Approved", 1);

		Dictionary<string, object> ef = new Dictionary<string, object>();
		ef ["name"] = "Connect";
		FacebookManager.GetInstance().LogEvent("Multiplayer", 1f, ef);


		if (pendingConnections.Contains (conn.connectionId)) {
			pendingConnections.Remove (conn.connectionId);
		}

		if (conn != null) {
			GameController.getInstance().muliplayerGame = true;
			foreach(FarmEquipment fe in VehiclesManager.GetInstance().allEquipment)
			{
				fe.UpdateSaveData();
				fe.CmdSetSaveData();
			}
			SpawnPlayer (conn, playerControllerId);
		}
	}

	public void ConnectionReject(NetworkConnection conn, short playerControllerId)
	{
		if (conn != null) {
			MGAnalytics.getInstance ().LogEvent ("Game", "Multiplayer Join Reject", 1);
			if (pendingConnections.Contains (conn.connectionId)) {
				pendingConnections.Remove (conn.connectionId);
			}

			bool isFound = false;
			// The first legacy Network connection whose IP matches the connection address is
			// closed with notification; if none matches, conn.Disconnect is used instead.
			foreach(NetworkPlayer np in Network.connections) {

				if (np.ipAddress == conn.address) {
					Network.CloseConnection (np, true);
					isFound = true;
					break;
				}
			}

			if (isFound == false) {
				conn.Disconnect ();
			}
		}
	}
}
