using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.IO;
using System;

public class UIControl : MonoBehaviour
{
	public bool isMenuOpen;
	public FarmBuilding building;
	private FarmVehicle currentVehicle;

	public TouchPad[] touchpads;

	public GameObject walkContent, drivingContent, raiseButton, goDownButton, aiButton, fuel;

	public UIFill uFillFuel;

	public GameObject capacity;
	public UIFill uFillcapacity;
	public Image capacityImage;
	public Sprite capacityImageCartons;
	public Text capacityQuantity;
	public GameObject capacityQuantityContainer;
	public Text loadAmount;
	public Button cargoButton;

	public InventoryItem invItemPrefab;
	public RectTransform invItemContainer, heightContainer;
	public Animator anim;
	public float singleHeight;

	public CurveSliderButton speedSlider;
	public CurveSliderButton turnSlider;

	[System.Serializable]
	public class UIDrivingButton
	{
		public FarmVehicleAction action;
		public GameObject icon;
	};

	public UIDrivingButton[] buttons;

	private static UIControl _instance = null;

	bool isFirstCoinAnimation = true;

	//reset the control to ignore previous states
	public void InitUI ()
	{
		for (int i = 0; i < touchpads.Length; i++) {
			touchpads [i].LoadControls ();
		}
	}

	public Camera mainCamera{
		get{ return Camera.main; }
	}

	Dictionary<FarmProduct,InventoryItem> items = new Dictionary<FarmProduct, InventoryItem> ();

	public delegate void ClosePopupsAction();

	public static event ClosePopupsAction OnClosePopups;

	public static UIControl GetInstance ()
	{
		if (_instance == null) {
			GameObject go = GameObject.Find ("UI");
			if (go != null) {
				_instance = go.GetComponent<UIControl> ();
			}
		}
		return _instance;
	}


  
	private void Awake ()
	{
		InventoryItem[] invItems = invItemContainer.GetComponentsInChildren<InventoryItem> ();
		foreach (InventoryItem invItem in invItems) {
			Destroy (invItem.gameObject);
		}
		items = new Dictionary<FarmProduct, InventoryItem> ();
	}

	void OnEnable ()
	{
		GetInstance ().InitUI ();

		EventsManager.OnVehicleEnterField += EnterField;
		EventsManager.OnVehicleExitField += ExitField;

		EventsManager.OnEnterVehicleAction += EnterVehicle;
		EventsManager.OnExitVehicleAction += ExitVehicle;

		EventsManager.OnVehicleCapacityChange += OnCapacityUpdate;
		EventsManager.OnVehicleFuelChange += FuelUpdate;

		EventsManager.OnConnectToolAction += ConnectTool;
		EventsManager.OnDisconnectToolAction += DisconnectTool;

		EventsManager.OnShowBuildingPopupAction += ShowBuildingPopup;
		EventsManager.OnHideBuildingPopupAction += HideBuildingPopup;

		EventsManager.OnVehicleChange += VehicleChanged;

		GameController.OnGameStarted += GameStarted;
		GameController.OnGameEnded += GameEnded;

		drivingContent.SetActive (false);
	}

	void OnDisable ()
	{

		EventsManager.OnVehicleEnterField -= EnterField;
		EventsManager.OnVehicleExitField -= ExitField;

		EventsManager.OnEnterVehicleAction -= EnterVehicle;
		EventsManager.OnExitVehicleAction -= ExitVehicle;

		EventsManager.OnVehicleCapacityChange -= OnCapacityUpdate;
		EventsManager.OnVehicleFuelChange -= FuelUpdate;

		EventsManager.OnConnectToolAction -= ConnectTool;
		EventsManager.OnDisconnectToolAction -= DisconnectTool;

		EventsManager.OnShowBuildingPopupAction -= ShowBuildingPopup;
		EventsManager.OnHideBuildingPopupAction -= HideBuildingPopup;

		EventsManager.OnVehicleChange -= VehicleChanged;

		GameController.OnGameStarted -= GameStarted;
		GameController.OnGameEnded -= GameEnded;
	}

	public void GameStarted ()
	{
		walkContent.SetActive (true);
		drivingContent.SetActive (false);
	}

	public void GameEnded ()
	{
		drivingContent.SetActive (false);
	}


	public void OpenHelp ()
	{
	}

	public void OpenMainBuilding ()
	{
		EventsManager.GetInstance ().ShowBuildingButton (building, false, Player.GetInstance ().networkPlayer);
	}


	public void OpenLeaderboards ()
	{
		SocialManager.GetInstance ().ShowLeaderBoards ();
	}

	public void ShareFacebook ()
	{
		int score = GameController.getInstance ().GetFarmValue ();
		FacebookManager.GetInstance ().Publish (score);
	}

	public void GoToMenu ()
	{
		#if UNITY_EDITOR
		Debug.Log ("SAVING...");
		#endif
		if (MgNetworkPlayer.GetInstance () != null && MgNetworkPlayer.GetInstance () == MgNetworkPlayer.GetServerPlayerInstance ()) {
			try {
				if (MgNetworkPlayer.GetInstance ()) {
					Fields.GetInstance ().SaveFields ();
				}
				#if UNITY_EDITOR
				Debug.Log ("SAVE: fields");
				#endif
				GameController.getInstance ().GetDefault ().SaveGame ();
				#if UNITY_EDITOR
				Debug.Log ("SAVE: game");
				#endif
				GameController.getInstance ().Disconnect (true);
				#if UNITY_EDITOR
				Debug.Log ("SAVE: complete");
				#endif
			} catch (System.IO.IOException e) {
				if (e.Message.ToLower ().Contains ("disk full")) {
					UITwoChoiceDialog.Show (GoToMenu, GameController.getInstance ().Disconnect, "The disk is full and your game progress couldn't be saved. Remove some unused data and try again.", "retry", "exit without saving");
				} else {
					UITwoChoiceDialog.Show (GoToMenu, GameController.getInstance ().Disconnect, "An error occured while saving.", "retry", "exit without saving");
				}
				ErrorEventsManager.GetInstance ().GameException ("IO save error on exit", e.Message, e.StackTrace);
			} catch (System.Exception e) {
				UITwoChoiceDialog.Show (GoToMenu, GameController.getInstance ().Disconnect, "An error occured while saving.", "retry", "exit without saving");
				ErrorEventsManager.GetInstance ().GameException ("General save error on exit", e.Message, e.StackTrace);
			}
		}
	}


	private void VehicleChanged ()
	{
		InventoryItem[] invItems = invItemContainer.GetComponentsInChildren<InventoryItem> ();
		foreach (InventoryItem invItem in invItems) {
			Destroy (invItem.gameObject);
		}
		items = new Dictionary<FarmProduct, InventoryItem> ();


		speedSlider.StartSlider ();
		turnSlider.StartSlider ();

		CapacityUpdateVehicle (true, Player.GetInstance ().GetActiveVehicle ().vehicleObject);
		FuelUpdate ();
	}

	void OnCapacityUpdate (FarmEquipment equipment)
	{
		CapacityUpdate (true, equipment);
	}

	void CapacityUpdateVehicle (bool showAnimation = true, FarmVehicle vehicle = null)
	{   
		if (Player.GetInstance () != null && Player.GetInstance ().GetActiveVehicle () != null) {
			if (Player.GetInstance ().GetActiveVehicle ().vehicleObject != vehicle) {
				return;
			}


			if (Player.GetInstance ().GetActiveVehicle () != null) {
				SetFillCapacity ();

			}
		}
	}
	void SetFillCapacity ()
	{
		Vehicle activeVehicle = Player.GetInstance ().GetActiveVehicle ();

		int capacityPerc = activeVehicle.GetCapacityPercent ();

		uFillcapacity.Set (capacityPerc / 100f);

		Dictionary<FarmProduct,float> prod_quants = new Dictionary<FarmProduct, float> ();
		float baseQuantity = 0;
		FarmProduct baseProduct = null;
		for (int i = 0; i < activeVehicle.cargo.Count; i++) {
			if (!prod_quants.ContainsKey (activeVehicle.cargo [i].farmProduct)) {
				baseProduct = activeVehicle.cargo [i].farmProduct;
				baseQuantity = activeVehicle.cargo [i].amount;
				prod_quants.Add ( baseProduct, baseQuantity);
			} else {
				prod_quants [activeVehicle.cargo [i].farmProduct] += activeVehicle.cargo [i].amount;
				baseQuantity += activeVehicle.cargo [i].amount;
			}
		}

		ToolBaller ball = null;

		for (int i = 0; i < activeVehicle.connectedChildren.Count; i++) {
			FarmEquipment tool = activeVehicle.connectedChildren [i];

			if (ball == null) {
				ball = tool.GetComponent<ToolBaller> ();
			}

			for (int j = 0; j < tool.cargo.Count; j++) {
				if (!prod_quants.ContainsKey (tool.cargo [j].farmProduct)) {
					baseProduct = tool.cargo [j].farmProduct;
					baseQuantity = tool.cargo [j].amount;
					prod_quants.Add (tool.cargo [j].farmProduct, tool.cargo [j].amount);
				} else {
					prod_quants [tool.cargo [j].farmProduct] += tool.cargo [j].amount;
					baseQuantity += tool.cargo [j].amount;
				}  
			}
		}

		if (prod_quants.Count == 0) {
			goDownButton.SetActive (true);
			raiseButton.SetActive (false);
			anim.SetBool ("Open", false);
			capacity.SetActive (false);
		} else {
			capacity.SetActive (true);
			if (prod_quants.Count > 1) {
				capacityQuantity.text = prod_quants.Count.ToString ();
				capacityQuantityContainer.SetActive (true);
				capacityImage.gameObject.SetActive (true);
				capacityImage.sprite = capacityImageCartons;
				loadAmount.gameObject.SetActive (false);
				goDownButton.SetActive (true);
				cargoButton.gameObject.SetActive (true);
			} else {

				capacityQuantityContainer.SetActive (false);
				if (baseProduct != null) {
					if (ball == null) {
						capacityImage.gameObject.SetActive (true);
						capacityImage.sprite = SpritesAtlas.GetInstance ().GetSprite (baseProduct.iconAtlasName, baseProduct.iconName);
						loadAmount.gameObject.SetActive (true);
						loadAmount.text = baseQuantity.ToString () + baseProduct.unit;
					} else {
						capacityImage.gameObject.SetActive (false);
						loadAmount.gameObject.SetActive (true);
						int percValue = Mathf.Min (99, capacityPerc);
						loadAmount.text = percValue.ToString () + "%";
					}
				}
				goDownButton.SetActive (false);
				cargoButton.gameObject.SetActive (false);
			}
		}

		foreach (FarmProduct gone in new List<FarmProduct> (items.Keys)) {
			if (!prod_quants.ContainsKey (gone)) {
				Destroy (items [gone].gameObject);
				items.Remove (gone);
			}
		}
		foreach (KeyValuePair<FarmProduct,float> pair in prod_quants) {
			InventoryItem invItem = null;
			if (!items.TryGetValue (pair.Key, out invItem)) {
				invItem = Instantiate (GameController.getInstance ().invItemPrefab);
				invItem.farmProduct = pair.Key;
				items.Add (pair.Key, invItem);
			}
			invItem.farmProductFill = Mathf.CeilToInt (pair.Value).ToString ("D") + pair.Key.unit;
			invItem.RefreshBox ();
			invItem.transform.SetParent (invItemContainer);
			invItem.transform.localScale = Vector3.one;
			invItem.transform.localPosition = Vector3.zero;
            
		}
		anim.SetFloat ("Speed", 1f / (prod_quants.Count + 1));
	}

	public void ToogleShowCargo ()
	{
		bool isOpened = anim.GetBool ("Open");
      
		if (isOpened) {
			goDownButton.transform.eulerAngles = Vector3.zero;
		} else {
			goDownButton.transform.eulerAngles = 180f * Vector3.forward;
		}
		anim.SetBool ("Open", !isOpened);
	}

	void CapacityUpdate (bool showAnimation = true, FarmEquipment equipment = null)
	{     
		if (equipment == null) {
			return;
		}
		if (Player.GetInstance () != null && Player.GetInstance ().GetActiveVehicle () != null) {
			if (!Player.GetInstance ().GetActiveVehicle ().HasEquipment (equipment)) {
				return;
			}
			SetFillCapacity ();     
		}
	}

	void FuelUpdate ()
	{
		if (Player.GetInstance ().GetActiveVehicle () && uFillFuel) {
			uFillFuel.Set (Player.GetInstance ().GetActiveVehicle ().GetFuelPercent () / 100f);
		}
	}

	private void ShowBuildingPopup (FarmBuilding building, MgNetworkPlayer player)
	{
		if (GameController.getInstance ().muliplayerGame) {
			if (!player.isLocalPlayer) {
				return;
			}
		}
		drivingContent.SetActive (false);
		walkContent.SetActive (false);

    
		if (Player.GetInstance ().GetActiveVehicle () != null) {
			Player.GetInstance ().GetActiveVehicle ().StopVehicle ();
            
			speedSlider.StartSlider ();
			turnSlider.StartSlider ();
		}
	}

	private void HideBuildingPopup (MgNetworkPlayer player)
	{
		if (GameController.getInstance ().muliplayerGame) {
			if (!player.isLocalPlayer) {
				return;
			}
		}

		ShowUI ();

	}

	public void ShowUI ()
	{
		if (Player.GetInstance ().GetActiveVehicle () != null) {
			if (!Player.GetInstance ().GetActiveVehicle ().isActive) {
				Player.GetInstance ().GetActiveVehicle ().StartVehicle ();
			}
			drivingContent.SetActive (true);
		} else {
			walkContent.SetActive (true);
		}
	}

	void ConnectTool (FarmVehicle farmTool, Vehicle vehicle)
	{
		if (vehicle != null) {
			if (capacity) {
				if (vehicle.HasCapacity ()) {
					capacity.SetActive (true);
					InventoryItem[] invItems = invItemContainer.GetComponentsInChildren<InventoryItem> ();
					foreach (InventoryItem invItem in invItems) {
						Destroy (invItem.gameObject);
					}
					items = new Dictionary<FarmProduct, InventoryItem> ();
					CapacityUpdateVehicle (true, vehicle.vehicleObject);
				} else {
					capacity.SetActive (false);
				}
			}
			CheckIcons ();
		}
	}

	void DisconnectTool (FarmVehicle farmTool)
	{
		if (Player.GetInstance ().GetActiveVehicle () != null && capacity) {
			if (Player.GetInstance ().GetActiveVehicle ().HasCapacity ()) {
				capacity.SetActive (true);
				InventoryItem[] invItems = invItemContainer.GetComponentsInChildren<InventoryItem> ();
				foreach (InventoryItem invItem in invItems) {
					Destroy (invItem.gameObject);
				}
				items = new Dictionary<FarmProduct, InventoryItem> ();
				CapacityUpdateVehicle (true, Player.GetInstance ().GetActiveVehicle ().vehicleObject);
			} else {
				capacity.SetActive (false);
			}
		}
		CheckIcons ();
	}

	void EnterVehicle (Vehicle vehicle)
	{
		if (vehicle == null) {
			#if UNITY_EDITOR
			Debug.Log ("Error: vehicle is null");
			#endif
			return;
		}
		currentVehicle = vehicle.vehicleObject;
		drivingContent.SetActive (true);
		if (speedSlider) {
			speedSlider.StartSlider ();
		}
		if (turnSlider) {
			turnSlider.StartSlider ();
		}
		walkContent.SetActive (false);

		if (fuel) {
			fuel.SetActive (true);
		}
		FuelUpdate ();


		if (capacity) {
			if (Player.GetInstance ().GetActiveVehicle ().HasCapacity ()) {
				capacity.SetActive (true);
				CapacityUpdateVehicle (true, Player.GetInstance ().GetActiveVehicle ().vehicleObject);
			} else {
				capacity.SetActive (false);
			}
		}
		CheckIcons ();
	}

	void ExitVehicle (Vehicle vehicle)
	{
		currentVehicle = null;

		drivingContent.SetActive (false);
		walkContent.SetActive (true);

		fuel.SetActive (false);
		capacity.SetActive (false);
	}

	void EnterField (Vehicle vehicle)
	{
		if (vehicle == Player.GetInstance ().currentVehicle) {
			CheckIcons ();
		}
	}

	void ExitField (Vehicle vehicle)
	{
		if (vehicle == Player.GetInstance ().currentVehicle) {
			CheckIcons ();
		}

    
	}

	void CheckIcons ()
	{
		foreach (UIDrivingButton uiButton in buttons) {
			uiButton.icon.SetActive (false);
			if (Player.GetInstance () != null && Player.GetInstance ().GetActiveVehicle () != null) {
            
				List<FarmVehicleAction> actions = Player.GetInstance ().GetActiveVehicle ().GetUIActions ();
				foreach (FarmVehicleAction action in actions) {
					if (action == uiButton.action) {
						uiButton.icon.SetActive (true);
					}
				}
			}
        
		}

		if (aiButton && Player.GetInstance () != null && Player.GetInstance ().GetActiveVehicle () != null) {
			if (Player.GetInstance ().GetActiveVehicle ().isAIReady () || Player.GetInstance ().GetActiveVehicle ().isAIController) {
				aiButton.SetActive (true);
			} else {
				aiButton.SetActive (false);
			}
		}
	}

	public void PlayShowAnimation ()
	{
		GameObject iCloud = GameObject.Find ("MenuCanvas/iCloud");
		Animator iCloudAnimator = iCloud.GetComponent<Animator> ();
		iCloudAnimator.Play ("Show");
	}

	public void CloseAllPopups ()
	{
		if (OnClosePopups != null) {
			OnClosePopups.Invoke ();
		}
	}

}
