/*
 * Plays hosting and joining within one process: remote joiners come from
 * NetworkServer.ConnectRemote, which puts an approval panel under the manager's
 * approveWindowLocation, and that panel's Approuved or Rejected decides whether a player object is
 * made for them. Joining by address goes through the menu's ConnectToSlot and one frame to
 * connect. Further tests cover clients leaving, LAN broadcasts reaching the server list, and name
 * tags and map colours set through CmdSetPlayer. Most checks after a connection change run a frame
 * first, since spawns, removals and UI updates land on the next frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class MultiplayerTests : GameTest
{
	static MgNetworkManager Manager { get { return MgNetworkManager.GetInstance(); } }

	static UIConnectionApprouvePanel Panel()
	{
		// GetComponentInChildren returns the first panel found, so with two joiners pending, which
		// panel is answered depends on their order.
		return Manager.approveWindowLocation.GetComponentInChildren<UIConnectionApprouvePanel>();
	}

	// The join panel's address typed in and its connect button pressed, as a joining player does.
	static ConnectToSlot Join(string address)
	{
		ConnectToSlot join = Object.FindObjectOfType<ConnectToSlot>();
		join.adress.text = address;
		// ConnectEvent starts connecting with the typed address; the client is connected only
		// after the next frame.
		join.ConnectEvent();
		return join;
	}

	[Fact]
	public void HostApprovesOneJoinerAndRejectsAnother()
	{
		StartNewGame();
		// A new game has only the host's own player; a remote connection adds none until approved.
		Assert.Single(Manager.PlayerObjects);
		Vehicle tractor = VehiclesManager.GetInstance().vehicles[0];
		// The tractor is moved before approval, and once the joiner is approved its vd data holds
		// x = 25.
		tractor.transform.position = new Vector3(25f, 0f, 3f);

		NetworkConnection bob = NetworkServer.ConnectRemote("Bob-PC");
		UIConnectionApprouvePanel panel = Panel();
		Assert.Same(Manager.approveWindowLocation, panel.transform.parent);
		Assert.Equal("<b>Client with ip Bob-PC</b>\n is asking you for permission to connect", panel.text.text);
		Assert.Single(Manager.PlayerObjects);
		Assert.Contains("Game|Multiplayer Join Request|1", MGAnalytics.getInstance().events);

		panel.Approuved();
		Engine.RunFrame();
		Assert.Equal(0, Manager.approveWindowLocation.childCount);
		GameObject joiner = Manager.PlayerObjects[1];
		// The joiner's object belongs to Bob's connection and is not the local player on the host.
		Assert.Same(bob, joiner.GetComponent<NetworkIdentity>().clientAuthorityOwner);
		Assert.False(joiner.GetComponent<MgNetworkPlayer>().isLocalPlayer);
		Assert.Equal(25f, tractor.vd.position_x);
		Assert.Contains("Game|Multiplayer Join Approved|1", MGAnalytics.getInstance().events);
		Assert.Contains("Multiplayer|1|name=Connect", FacebookManager.GetInstance().events);

		NetworkConnection eve = NetworkServer.ConnectRemote("Eve-PC");
		// Eve's panel is the only one open, so rejecting drops her connection, keeps Bob's and
		// leaves two player objects.
		Panel().Rejected();
		Engine.RunFrame();
		Assert.Equal(0, Manager.approveWindowLocation.childCount);
		Assert.DoesNotContain(eve, NetworkServer.connections);
		Assert.Contains(bob, NetworkServer.connections);
		Assert.Equal(2, Manager.PlayerObjects.Count);
		Assert.Contains("Game|Multiplayer Join Reject|1", MGAnalytics.getInstance().events);
	}

	[Fact]
	public void JoinByAddressPlaysAsAClientWithTheHostsFields()
	{
		// The cell is set before joining; it keeps these values once connected, so the client
		// plays on the host's field data.
		PlantObject cell = World.field.data[3];
		cell.plantType = 1;
		cell.plantStage = 2;
		cell.quantity = 7;
		cell.isFertilized = true;
		cell.plantTime = 1234;
		int started = 0;
		GameController.GameStarted onStarted = () => started++;
		GameController.OnGameStarted += onStarted;
		try {
			ConnectToSlot join = Join("localhost");
			GameController gc = GameController.getInstance();
			// Before the first frame the joiner has no slot of its own (currentSlot -1), is marked
			// multiplayer and shows the loading icon.
			Assert.Equal(-1, gc.currentSlot);
			Assert.True(gc.muliplayerGame);
			Assert.Equal("localhost", NetworkManager.singleton.networkAddress);
			Assert.True(join.loadingIcon.enabled);
			Assert.False(join.icon.enabled);

			Engine.RunFrame();
			Assert.True(NetworkManager.singleton.client.isConnected);
			Assert.False(NetworkServer.active);
			MgNetworkPlayer me = MgNetworkPlayer.GetInstance();
			Assert.True(me.isLocalPlayer);
			Assert.Same(me.GetComponent<Player>(), Player.GetInstance());
			Assert.True(gc.isGameActive);
			Assert.Equal(1, started);
		} finally {
			GameController.OnGameStarted -= onStarted;
		}
		Assert.All(Fields.GetInstance().fields, f => Assert.True(f.fieldsInited));
		// The fields are boxed as int, int, int, bool and uint because Equals on boxed values also
		// compares types: a boxed byte 7 does not equal a boxed int 7.
		Assert.Equal(new object[] { 1, 2, 7, true, 1234u }, new object[] { (int)cell.plantType, (int)cell.plantStage, (int)cell.quantity, cell.isFertilized, cell.plantTime });

		int coins = MGPaymentSystem.getInstance().getCoins();
		MgNetworkPlayer.GetInstance().CallCmdAddCoins(50);
		Assert.Equal(coins + 50, MGPaymentSystem.getInstance().getCoins());
	}

	[Fact]
	public void JoinedClientLeavesToTheMenu()
	{
		ConnectToSlot join = Join("localhost");
		Engine.RunFrame();
		// Disconnect(true) leaves the game; one frame later the client is down and the menu's main
		// panel and join icon are back.
		GameController.getInstance().Disconnect(true);
		Engine.RunFrame();
		Assert.False(NetworkClient.active);
		Assert.False(GameController.getInstance().isGameActive);
		Assert.True(GameObject.Find("MenuCanvas/MainPanel").activeSelf);
		Assert.True(join.icon.enabled);
		Assert.False(join.loadingIcon.enabled);

		// A game hosted next is not multiplayer until someone joins it.
		StartNewGame();
		// The multiplayer flag set by the earlier join is cleared when a new game is hosted.
		Assert.False(GameController.getInstance().muliplayerGame);
		// Once it is left too, the menu's graphics setting still reaches the fields.
		GameController.getInstance().Disconnect(true);
		Engine.RunFrame();
		GameSettings.GetInstance().SetGraphicsQuality(0);
		// Graphics quality 0 gives the single LOD distance 20.
		Assert.Equal(new[] { 20f }, Fields.GetInstance().GetLODDistances());
	}

	[Fact]
	public void LeavingClientsVehicleStopsAndStaysAndItsPlayerGoes()
	{
		StartNewGame();
		NetworkConnection bob = NetworkServer.ConnectRemote("Bob-PC");
		Panel().Approuved();
		Engine.RunFrame();
		GameObject joiner = Manager.PlayerObjects[1];
		Vehicle tractor = VehiclesManager.GetInstance().vehicles[0];
		NetworkIdentity ni = tractor.GetComponent<NetworkIdentity>();
		// Bob's client asks to drive the tractor; the command runs on the host.
		joiner.GetComponent<MgNetworkPlayer>().CmdEnterVehicle(tractor.gameObject);
		Assert.Same(bob, ni.clientAuthorityOwner);
		tractor.GetComponent<Rigidbody>().velocity = new Vector3(3f, 0f, 0f);
		Engine.RunFrames(5);
		// Eve is left pending so that her panel is still open when Bob leaves.
		NetworkConnection eve = NetworkServer.ConnectRemote("Eve-PC");

		bob.Disconnect();
		Engine.RunFrame();
		// Bob's leaving stops the tractor, keeps it as the one vehicle, gives authority back to
		// the host and destroys his player object, while Eve's panel stays.
		Assert.Equal(Vector3.zero, tractor.GetComponent<Rigidbody>().velocity);
		Assert.Same(tractor, Assert.Single(VehiclesManager.GetInstance().vehicles));
		Assert.Null(ni.clientAuthorityOwner);
		Assert.True(ni.hasAuthority);
		Assert.Single(Manager.PlayerObjects);
		// Unity's == treats a destroyed object as null, which Assert.Null would not.
		Assert.True(joiner == null);
		Assert.Equal(1, Manager.approveWindowLocation.childCount);

		eve.Disconnect();
		Engine.RunFrame();
		Assert.Equal(0, Manager.approveWindowLocation.childCount);
	}

	[Fact]
	public void PendingJoinerWhoLeavesTakesOnlyTheirOwnPanel()
	{
		StartNewGame();
		NetworkConnection carl = NetworkServer.ConnectRemote("Carl-PC");
		// Eve connects and leaves before any answer, so after a frame only Carl's panel is left
		// and approving it gives the player object to Carl.
		NetworkServer.ConnectRemote("Eve-PC").Disconnect();
		Engine.RunFrame();
		Panel().Approuved();
		Engine.RunFrame();
		Assert.Same(carl, Manager.PlayerObjects[1].GetComponent<NetworkIdentity>().clientAuthorityOwner);
	}

	[Fact]
	public void ReceivedBroadcastReachesTheServerList()
	{
		UDPServerList list = Object.FindObjectOfType<UDPServerList>();
		list.Initialize();
		list.StartAsClient();
		string heard = null;
		list.MgOnReceivedBroadcast = (adr, msg) => heard = adr + " " + msg;
		// Deliver hands the address and message on as if received, and the list passes them to
		// MgOnReceivedBroadcast.
		NetworkDiscovery.Deliver("192.168.1.20", "Farm of Bert");
		Assert.Equal("192.168.1.20 Farm of Bert", heard);
	}

	[Fact]
	public void OtherPlayersShowTheirNameInRangeAndTheirColourOnTheMap()
	{
		PlayerPrefs.SetString("PlayerName", "Anna");
		PlayerPrefs.SetInt("PlayerColorNumber", 2);
		Join("localhost");
		Engine.RunFrame();
		MgNetworkPlayer me = MgNetworkPlayer.GetInstance();
		Assert.Equal("Anna", me.playerName);
		Assert.Equal(2, me.playerColor);

		// The host's own player reaches this client, then its name and colour (SyncVars, set by the host's command).
		NetworkServer.ConnectRemote("Host-PC");
		MgNetworkPlayer other = Object.FindObjectsOfType<MgNetworkPlayer>().First(p => !p.isLocalPlayer);
		// The non-local player is the one that arrived; CmdSetPlayer gives it the name Bert and
		// colour 1.
		other.CmdSetPlayer("Bert", 1);
		other.transform.position = me.transform.position + new Vector3(0f, 0f, 10f);
		// At 10 units along z the tag shows the name in capitals, colour 1 on its icon and shirt,
		// and the map markers carry both players' colours.
		Engine.RunFrame();
		Player otherPlayer = other.GetComponent<Player>();
		UIInGamePlayerName tag = otherPlayer.playerNameLabel;
		Assert.NotSame(World.nameTagPrefab, tag);
		Assert.True(tag.gameObject.activeSelf);
		Assert.Equal("BERT", tag.nameLabel.text);
		Assert.Equal(FarmerColor.colors[1], tag.icon.color);
		Assert.Equal(FarmerColor.shirtColors[1], otherPlayer.colorChangingParts[0].material.color);
		Color[] marks = Object.FindObjectsOfType<MapIconPlayerColor>().Select(m => m.iconRenderer.material.GetColor("_TintColor")).ToArray();
		Assert.Contains(FarmerColor.colors[1], marks);
		Assert.Contains(FarmerColor.colors[2], marks);

		other.transform.position = me.transform.position + new Vector3(0f, 0f, 30f);
		Engine.RunFrame();
		// At 30 units the tag is hidden, and 10 units the other way hides it too.
		Assert.False(tag.gameObject.activeSelf);
		other.transform.position = me.transform.position + new Vector3(0f, 0f, -10f);
		Engine.RunFrame();
		Assert.False(tag.gameObject.activeSelf);
	}

	[Fact]
	public void HostSeesAnApprovedJoinersNameAndColourUntilTheyLeave()
	{
		StartNewGame();
		NetworkConnection bob = NetworkServer.ConnectRemote("Bob-PC");
		Panel().Approuved();
		Engine.RunFrame();
		MgNetworkPlayer joiner = Manager.PlayerObjects[1].GetComponent<MgNetworkPlayer>();
		Transform cam = Camera.main.transform;
		// The joiner's label point is placed 12 units in front of the main camera, where its tag
		// shows, still with an empty name until CmdSetPlayer.
		joiner.transform.position = cam.position + cam.forward * 12f - joiner.GetComponent<Player>().uiLabelPos.localPosition;
		Engine.RunFrame();
		UIInGamePlayerName tag = joiner.GetComponent<Player>().playerNameLabel;
		Assert.True(tag.gameObject.activeSelf);
		Assert.Equal("", tag.nameLabel.text);

		// Bob's client sends its name and colour.
		joiner.CmdSetPlayer("Bob", 3);
		Engine.RunFrame();
		Assert.Equal("BOB", tag.nameLabel.text);
		Assert.Equal(FarmerColor.colors[3], tag.icon.color);
		Assert.Contains(FarmerColor.colors[3], Object.FindObjectsOfType<MapIconPlayerColor>().Select(m => m.iconRenderer.material.GetColor("_TintColor")));

		// The player goes at the frame's end, its tag at the next.
		bob.Disconnect();
		Engine.RunFrames(2);
		// The destroyed tag is null only to Unity's ==, hence this form of the check.
		Assert.True(tag == null);
	}
}
