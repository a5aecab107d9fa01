using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class World
{
	public static UIConnectionApprouvePanel approvePanelPrefab;
	public static UIInGamePlayerName nameTagPrefab;

	// The join-approval pop-up, the players' name tags and map marks (assets, made once), the game scene that a
	// join waits for, and the HUD canvas that holds the pop-ups and the tags.
	static partial void NetworkScene()
	{
		if (approvePanelPrefab == null) {
			GameObject panel = Child(prefabs, "ApprovePanel");
			RectTransform rect = panel.AddComponent<RectTransform>();
			rect.anchorMin = new Vector2(0.25f, 0.3f);
			rect.anchorMax = new Vector2(0.75f, 0.7f);
			rect.sizeDelta = Vector2.zero;
			approvePanelPrefab = panel.AddComponent<UIConnectionApprouvePanel>();
			approvePanelPrefab.text = UIText(panel, "Text");

			GameObject tag = Child(prefabs, "PlayerName");
			tag.AddComponent<RectTransform>();
			nameTagPrefab = tag.AddComponent<UIInGamePlayerName>();
			nameTagPrefab.nameLabel = UIText(tag, "Name");
			nameTagPrefab.nameLabel.text = "New Text";
			nameTagPrefab.icon = Child(tag, "Icon").AddComponent<Image>();
			Player player = playerPrefab.GetComponent<Player>();
			player.playerNameLabel = nameTagPrefab;
			player.uiLabelPos = Child(playerPrefab, "LabelPos").transform;
			player.uiLabelPos.localPosition = new Vector3(0f, 2.2f, 0f);
			player.colorChangingParts = new Renderer[] { Child(player.model, "Shirt").AddComponent<MeshRenderer>() };
			mapPlayerPrefab.GetComponent<MapIconPlayerColor>().iconRenderer = Child(mapPlayerPrefab, "Icon").AddComponent<MeshRenderer>();
		}
		SceneManager.Declare("Game_OST_Android");
		GameObject ui = GameObject.Find("UI");
		ui.AddComponent<Canvas>();
		MgNetworkManager manager = MgNetworkManager.GetInstance();
		manager.ucap = approvePanelPrefab;
		manager.approveWindowLocation = Child(ui, "ApproveWindows").AddComponent<RectTransform>();

		// The menu's join panel (an address typed in, a connect button) and the LAN server list.
		GameObject join = Child(GameObject.Find("MenuCanvas"), "JoinPanel");
		ConnectToSlot connect = join.AddComponent<ConnectToSlot>();
		connect.txt = UIText(join, "Message");
		connect.adress = UIText(join, "Address");
		connect.icon = Child(join, "Icon").AddComponent<Image>();
		connect.loadingIcon = Child(join, "Loading").AddComponent<Image>();
		connect.loadingIcon.enabled = false;
		Child(join, "ServerList").AddComponent<UDPServerList>();
	}
}
