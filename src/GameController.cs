using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

/// <summary>
/// Starts and ends a game session: the slot, the host, the load of the save, the day's event and prices.
/// Lives beside the SaveData defaults of the scene.
/// </summary>
public class GameController : MonoBehaviour {
	private static GameController instance = null;

	public delegate void GameStarted();
	public static event GameStarted OnGameStarted;
	public delegate void GameEnded();
	public static event GameEnded OnGameEnded;

	public int currentSlot = -1;
	public GameSlots.GameSlot currentSlotObject;
	public bool muliplayerGame = false;
	public bool isGameActive = false;
	public FarmEvent currentEvent;
	public FarmEvent[] events;
	public FarmEconomy economy;
	public DelayedBuy delayedBuy;
	public DelayedSell delayedSell;
	public GameSlots gameSlots;
	public BuildingList buildingsList;
	public MGPaymentSystem.MGStore store;
	public RectTransform buyGenericProductBox;
	public RectTransform sellGenericProductBox;
	public InventoryItem invItemPrefab;
	public GameObject menuCanvas;
	public AudioSource buttonSound;

	public static GameController getInstance() {
		if (instance == null) {
			GameObject go = GameObject.Find("GameController");
			if (go != null) {
				instance = go.GetComponent<GameController>();
			}
		}
		return instance;
	}

	void Awake() {
		instance = this;
		gameSlots = new GameSlots();
	}

	void OnEnable() {
		EventsManager.OnPlayerLoaded += PlayerLoaded;
		EventsManager.OnDayStart += NewDay;
	}

	void OnDisable() {
		EventsManager.OnPlayerLoaded -= PlayerLoaded;
		EventsManager.OnDayStart -= NewDay;
	}

	// Each morning of a game (and its start) brings the day's event and market prices.
	void NewDay() {
		if (isGameActive) {
			currentEvent = events[Random.Range(0, events.Length)];
			economy.SetNewPrices();
		}
	}

	// A game joined as a client (ConnectToSlot) starts when its player is in; the farm's state is the host's.
	void PlayerLoaded(Player player) {
		if (NetworkServer.active || isGameActive) {
			return;
		}
		FindMenu();
		isGameActive = true;
		if (OnGameStarted != null) {
			OnGameStarted();
		}
	}

	// The network callbacks show the menu again when the session stops, and then forget it.
	void FindMenu() {
		if (menuCanvas == null) {
			menuCanvas = GameObject.Find("MenuCanvas");
		}
	}

	public SaveData GetDefault() {
		return GetComponent<SaveData>();
	}

	/// <summary>
	/// Starts the slot as the menu does: a slot never started gets the defaults, a saved one comes back.
	/// </summary>
	public void StartGame(GameSlots.GameSlot slot) {
		currentSlot = slot.slotNumber;
		currentSlotObject = slot;
		// A hosted game turns multiplayer when it takes in a joiner (MgNetworkManager).
		muliplayerGame = false;
		MGPaymentSystem.getInstance().slotNum = currentSlot;
		FindMenu();
		NetworkManager.singleton.StartHost();
		StartCoroutine("WaitForServerPlayer");
	}

	IEnumerator WaitForServerPlayer() {
		while (MgNetworkPlayer.GetServerPlayerInstance() == null) {
			yield return null;
		}
		GetDefault().Load(currentSlot);
		GetDefault().InitSave();
		if (delayedSell != null) {
			delayedSell.Load();
		}
		if (delayedBuy != null) {
			delayedBuy.Load();
		}
		isGameActive = true;
		NewDay();
		if (OnGameStarted != null) {
			OnGameStarted();
		}
		EventsManager.GetInstance().GameStarted();
	}

	/// <summary>
	/// Ends the session; stopNetwork is false when the network is already stopping.
	/// </summary>
	public void Disconnect(bool stopNetwork) {
		if (!isGameActive) {
			return;
		}
		isGameActive = false;
		GetDefault().RemoveSave();
		GetDefault().Clear();
		// The fields' autosave stops, and the bales go with the farm they lie on.
		Fields.GetInstance().Clear();
		foreach (Bale bale in FindObjectsOfType<Bale>()) {
			Destroy(bale.gameObject);
		}
		Fields.GetInstance().bales.Clear();
		EventsManager.GetInstance().GameEnded();
		if (OnGameEnded != null) {
			OnGameEnded();
		}
		if (stopNetwork) {
			if (NetworkServer.active) {
				NetworkManager.singleton.StopHost();
			} else {
				NetworkManager.singleton.StopClient();
			}
		}
	}

	/// <summary>
	/// Leaves without saving.
	/// </summary>
	public void Disconnect() {
		Disconnect(true);
	}

	/// <summary>
	/// The farm's worth for the leaderboard: the coins and what the equipment would sell for.
	/// </summary>
	public int GetFarmValue() {
		int value = MGPaymentSystem.getInstance().getCoins();
		foreach (FarmEquipment fe in VehiclesManager.GetInstance().allEquipment) {
			if (fe.vehicleObject != null) {
				value += fe.vehicleObject.sellPrice;
			}
		}
		return value;
	}

	public void PlayButtonSound() {
		if (buttonSound != null) {
			buttonSound.Play();
		}
	}
}
