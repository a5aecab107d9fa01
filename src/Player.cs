/*
 * Drives one player character in a networked farming game: on foot it walks with a first-person
 * controller, and near a vehicle it can enter and drive that vehicle under a follow camera.
 * OnTriggerEnter picks a nearby vehicle as the candidate in activeVehicle and shows the Enter
 * button. EnterVehicle promotes it to currentVehicle, starts it, sets animation, camera, layers
 * and hands, and asks the server to parent the player to the seat on every client. ExitVehicle
 * reverses these steps and drops network authority. The two vehicle fields are the shared state
 * that most methods check, and Save and Load persist the player's position per slot.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Characters.FirstPerson;


public class Player : NetworkBehaviour {
	public MgNetworkPlayer networkPlayer;

	/// <summary>
	/// Filled lazily by GetInstance and never cleared here, so once found it stays the cached
	/// player.
	/// </summary>
	private static Player _instance;

	/// <summary>
	/// Buffer that Save fills before writing; Load reads into a local instead.
	/// </summary>
	private Player.PlayerData data;

	/// <summary>
	/// Synchronised by the server to every copy; Init reads it on remote copies to enable or
	/// disable the CharacterController, and Update reads it to choose walking or steering
	/// animation.
	/// </summary>
	[SyncVar]
	public bool inVehicle;
	public UIInGamePlayerName playerNameLabel;
	public Transform uiLabelPos;

	/// <summary>
	/// Either the vehicle in range (set by OnTriggerEnter) or the vehicle being driven; it is
	/// cleared on trigger exit only while the player is on foot.
	/// </summary>
	public Vehicle activeVehicle;
	/// <summary>
	/// Set only by EnterVehicle and ChangeTarget and cleared by ExitVehicle, so non-null means the
	/// player is seated.
	/// </summary>
	public Vehicle currentVehicle;

	public Camera playerCamera;
	public GameObject model;
    public GameObject driverHands;

	public Renderer[] colorChangingParts;

	public SphereCollider AITrigger;
	public SphereCollider AITriggerFar;

    public Animator playerAnimator;
	public AudioListener audioListener;
	public CameraFollow _cameraFollow;

    public Rigidbody _rigidbody;
	private FirstPersonController _fpsController;
	private CharacterController _ctrl;
	private Transform _modelTransform;

	/// <summary>
	/// Skinned meshes under model, gathered once in Awake; SetLayerMask and the shadow toggles in
	/// the view methods walk this array.
	/// </summary>
	private SkinnedMeshRenderer[] renders;
	/// <summary>
	/// True only when the camera point hides the body model, which happens only for the local
	/// player or in single player; it picks which animator HandsInVehicleController drives.
	/// </summary>
	private bool handsVisible = false;

	/// <summary>
	/// Layers that the exit capsule test in ExitVehicle treats as blocking.
	/// </summary>
	public LayerMask mask;

    private int layerMaskExitVehicle = 256;

	/// <summary>
	/// Read in Init and SetAITriggerSize; HandsInVehicleController compares it with ARROWS to pick
	/// the steering source.
	/// </summary>
	private int steeringType;

	private float origHeight;

    public float chromaticaMultiplier = 0.05f;

	// Use this for initialization
	void Awake () {
        // Caches components and gives the FirstPersonController a back reference. It needs model
        // assigned beforehand, because renders and _modelTransform come from it, and Init relies
        // on these caches.
        _rigidbody = GetComponent<Rigidbody> ();
		_fpsController = GetComponent<FirstPersonController>();
		_fpsController.player = this;
		_ctrl = GetComponent<CharacterController>();
		_modelTransform = model.transform;

		renders = model.GetComponentsInChildren<SkinnedMeshRenderer> ();

		SetAITriggerSize ();
	}

	/// <summary>
	/// Lazy lookup: in multiplayer it takes the first MgNetworkPlayer with isLocalPlayer, otherwise
	/// the first one found. When nothing matches it returns null and the next call searches again.
	/// </summary>
	public static Player GetInstance() {
		if (_instance == null) {
			MgNetworkPlayer[] pList = FindObjectsOfType<MgNetworkPlayer> ();
			if (pList != null){
				if (GameController.getInstance().muliplayerGame) {
					for (int i = 0; i < pList.Length; i++) {
						if(pList [i].isLocalPlayer){
							_instance = pList [i].GetComponent<Player> ();
							break;
						}
					}
				} else {
					if (pList.Length > 0) {
						_instance = pList [0].GetComponent<Player> ();
					}
				}
			}
		}

		return _instance;
	}

	/// <summary>
	/// Checks only the cache, with no search, so it stays true until some GetInstance call has
	/// found a player.
	/// </summary>
	public static bool IsNull(){
		return _instance == null;
	}
		
	/// <summary>
	/// Hooks static events; OnDisable removes the same handlers so that disabled players are not
	/// called from these static events.
	/// </summary>
	public void OnEnable(){
        GameSettings.OnGameSettingsChanged += SetAITriggerSize;
        EventsManager.OnNightStart += OnNightStart;
        EventsManager.OnDayStart += OnNightEnd;
		EventsManager.OnEnableAssistantAiAction += AIEnabled;
		EventsManager.OnDisableAssistantAiAction += AIDisabled;
    }

    public void OnDisable(){
        GameSettings.OnGameSettingsChanged -= SetAITriggerSize;
        EventsManager.OnNightStart -= OnNightStart;
        EventsManager.OnDayStart -= OnNightEnd;
		EventsManager.OnEnableAssistantAiAction -= AIEnabled;
		EventsManager.OnDisableAssistantAiAction -= AIDisabled;
	}

    void OnPlayerLoaded(){
    }

	
	/// <summary>
	/// AIDisabled and AIEnabled both re-apply layers for the current camera point, because
	/// SetLayerMaskInVehicle reads the vehicle's AI state at call time; each equals
	/// SetLayerMaskInVehicle(cp.modelIsVisible).
	/// </summary>
	private void AIDisabled(){
		if (activeVehicle != null) {
			CameraPoint cp = activeVehicle.GetCameraPoint ();
			if (cp.modelIsVisible) {
				SetLayerMaskInVehicle (true);
			} else {
				SetLayerMaskInVehicle (false);
			}
		}
	}

	private void AIEnabled(){
		if (activeVehicle != null) {
			CameraPoint cp = activeVehicle.GetCameraPoint ();
			if (cp.modelIsVisible) {
				SetLayerMaskInVehicle (true);
			} else {
				SetLayerMaskInVehicle (false);
			}
		}
	}

	private void OnNightStart(){
	}

    private void OnNightEnd(){
	}

	/// <summary>
	/// Acts only when v is the focused vehicle, and reads connectedChildren[0] as a FieldTool, so a
	/// tool must already be attached. Example: distance 10 and addedCameraDistance 3 give
	/// wantedDistance 16, and the height becomes the camera point's height plus 3.
	/// </summary>
	public void ChangeCameraWhenConnecting(Vehicle v) {
		if (_fpsController && v == activeVehicle && activeVehicle != null) {
            _cameraFollow.wantedDistance = (_cameraFollow.distance + activeVehicle.connectedChildren [0].GetComponent<FieldTool> ().addedCameraDistance * 2);
		_cameraFollow.origWantedDistance = _cameraFollow.wantedDistance;
			_cameraFollow.height = activeVehicle.GetCameraPoint().height + activeVehicle.connectedChildren [0].GetComponent<FieldTool> ().addedCameraDistance;
		}
	}

	/// <summary>
	/// Drops the tool offset and returns to the camera point's own distance and height.
	/// </summary>
	public void ChangeCameraWhenDisconnecting() {
		if (_fpsController && activeVehicle != null) {
			_cameraFollow.wantedDistance = activeVehicle.GetCameraPoint().distance;
			_cameraFollow.origWantedDistance = _cameraFollow.wantedDistance;
			_cameraFollow.height = activeVehicle.GetCameraPoint().height;
		}
	}

    /// <summary>
    /// The local branch turns on the controller, camera and Player layer, announces the load and
    /// caches the steering type. Remote copies instead match the CharacterController to the synced
    /// inVehicle, use the Player_Client layer and lose their AudioListener so that only the local
    /// player hears.
    /// </summary>
    public void Init(bool isLocal) {
        if (isLocal) {
            _fpsController.Init();
            SetFPSView();
            playerCamera.gameObject.SetActive(true);
            model.layer = LayerMask.NameToLayer("Player");

            EventsManager.GetInstance().PlayerLoad(this);

			steeringType = GameSettings.GetInstance ().GetSteeringType ();
        } else {
			if (inVehicle) {
				_ctrl.enabled = false;
			} else {
				_ctrl.enabled = true;
			}
			SetLayerMask ("Player_Client");

			if (audioListener != null) {
				Destroy (audioListener);
			}

            if (playerNameLabel) {
				// Each remote player gets its own label instance; the field now points at the
				// clone, which OnDestroy removes. It stays hidden until Update fills in the name.
				playerNameLabel = Instantiate(playerNameLabel) ;
				playerNameLabel.gameObject.SetActive(false);
            }
		}
    }

    /// <summary>
    /// Zeroes the virtual Vertical and Horizontal axes when they exist; in multiplayer only the
    /// local player does so, so remote copies leave the shared input alone.
    /// </summary>
    public void ClearInput() {
		if (GameController.getInstance().muliplayerGame) {
			if (networkPlayer.isLocalPlayer) {
				if (CrossPlatformInputManager.VirtualAxisReference ("Vertical") != null) {
					CrossPlatformInputManager.VirtualAxisReference ("Vertical").Update (0);
				}
				if (CrossPlatformInputManager.VirtualAxisReference ("Horizontal") != null) {
					CrossPlatformInputManager.VirtualAxisReference ("Horizontal").Update (0);
				}
			}
		} else {
			if (CrossPlatformInputManager.VirtualAxisReference ("Vertical") != null) {
				CrossPlatformInputManager.VirtualAxisReference ("Vertical").Update (0);
			}
			if (CrossPlatformInputManager.VirtualAxisReference ("Horizontal") != null) {
				CrossPlatformInputManager.VirtualAxisReference ("Horizontal").Update (0);
			}
		}
    }

	/// <summary>
	/// Returns the vehicle's position whenever activeVehicle is set, which also covers just
	/// standing in a vehicle's trigger, not only driving.
	/// </summary>
	public Vector3 GetPosition() {
        if (activeVehicle == null) {
            return transform.position;
        } else {
            return activeVehicle.transform.position;
        }
	}

	public Vector3 GetRotation() {
		if (activeVehicle == null) {
			return transform.eulerAngles;
		} else {
			return activeVehicle.transform.eulerAngles;
		}
	}

	/// <summary>
	/// Detaches the follow camera by disabling it and resetting it to the head offset 0.231, turns
	/// gravity and both movement controllers back on and restores shadows on the body.
	/// </summary>
	public void SetFPSView() {
		_cameraFollow.gameObject.transform.localPosition = new Vector3 (0, 0.231f, 0);
		_cameraFollow.enabled = false;
        _rigidbody.useGravity = true;
		_fpsController.enabled = true;
		_ctrl.enabled = true;

		for (int i = 0; i < renders.Length; i++) {
			renders [i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
			renders [i].receiveShadows = true;
		}
	}

	/// <summary>
	/// Copies the camera point into CameraFollow and then adds the tool offset. Example: cp
	/// distance 8, height 3 and tool 2 give distance 12 and height 5, while origWantedDistance
	/// keeps 8 because it is captured first. Movement physics is then switched off so the player
	/// only rides the seat.
	/// </summary>
	public void SetTPSView(Vehicle vehicle) {
		_cameraFollow.enabled = true;

		if (vehicle.GetCameraPoint () != null) {
			_cameraFollow.target = vehicle.GetCameraPoint ().gameObject.transform;
			_cameraFollow.distance = vehicle.GetCameraPoint ().distance;
			_cameraFollow.origWantedDistance = _cameraFollow.distance;
			_cameraFollow.height = vehicle.GetCameraPoint ().height;
			_cameraFollow.isStatic = vehicle.GetCameraPoint ().isStatic;

			if (vehicle.connectedChildren.Count != 0) {
				_cameraFollow.distance += vehicle.connectedChildren [0].GetComponent<FieldTool> ().addedCameraDistance * 2;
				_cameraFollow.height += vehicle.connectedChildren [0].GetComponent<FieldTool> ().addedCameraDistance;
			}
		}
		_cameraFollow.ResetSmoothFollow ();

        _rigidbody.useGravity = false;
		_fpsController.enabled = false;
		_ctrl.enabled = false;

		for (int i = 0; i < renders.Length; i++) {
			renders [i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			renders [i].receiveShadows = false;
		}
	}

	/// <summary>
	/// Only stops movement physics and leaves the camera untouched.
	/// </summary>
	public void SetTPSView() {
		_rigidbody.useGravity = false;
		_fpsController.enabled = false;
		_ctrl.enabled = false;
	}

	/// <summary>
	/// Cycles to the next camera point. A visible model means an outside view, while a hidden model
	/// means the driver-hands view with inside audio: the ambient "master" drops to -40 after a 0.1
	/// s snapshot transition and returns to 0 outside.
	/// </summary>
	public void NextCamera() {
		if (activeVehicle != null) {
            CameraPoint cp = activeVehicle.GetNextCameraPoint();
            if (cp.modelIsVisible) {
                activeVehicle.GetComponent<CarUserControl>().SetPlayerInFPS(false);
            } else {
                activeVehicle.GetComponent<CarUserControl>().SetPlayerInFPS(true);
            }
			SetLayerMaskInVehicle (cp.modelIsVisible);

            _cameraFollow.target = cp.gameObject.transform;
            _cameraFollow.distance = cp.distance;
			_cameraFollow.origWantedDistance = _cameraFollow.distance;
            _cameraFollow.height = cp.height;
			_cameraFollow.isStatic = cp.isStatic;
			// Copies the point's rotation so the camera starts already facing the way the point
			// does.
			_cameraFollow.transform.rotation = cp.transform.rotation;

			if (activeVehicle.connectedChildren.Count != 0) {
				_cameraFollow.distance += activeVehicle.connectedChildren [0].GetComponent<FieldTool> ().addedCameraDistance * 2;
				_cameraFollow.height += activeVehicle.connectedChildren [0].GetComponent<FieldTool> ().addedCameraDistance;
			}
            if (cp.modelIsVisible)
            {
                AudioManager.GetInstance().outsideVehicleSnapshot.TransitionTo(0.1f);
                AudioManager.GetInstance().ambientMixer.SetFloat("master", 0);
            }
            else
            {
                AudioManager.GetInstance().insideVehicleSnapshot.TransitionTo(0.1f);
                AudioManager.GetInstance().ambientMixer.SetFloat("master", -40f);
            }
        }
	}

	/// <summary>
	/// Switches to another vehicle. The loop steps through the manager's next vehicles while the
	/// candidate is marked current, at most vehicles.Count steps. Example: with 3 vehicles where
	/// the first two are current, it stops on the third. The old vehicle is stopped, its camera
	/// saved, AI visuals and wheel restored and authority over it and its tools dropped.
	/// </summary>
	public void ChangeTarget() {
		if (currentVehicle != null) {
			int i = 0;
			Vehicle v = currentVehicle;
			while (v.GetComponent<CarUserControl> ().isCurrent && i < VehiclesManager.GetInstance ().vehicles.Count) {
				v = VehiclesManager.GetInstance ().GetNextVehicle (v);
				i++;
			}

			currentVehicle.StopVehicle ();
			SaveCameraPosition ();

			if (currentVehicle.GetComponent<CarUserControl> ().GetIsAiControlled ()) {
				currentVehicle.GetComponent<CarUserControl> ().SetPlayerInFPS (false);
				currentVehicle.GetComponent<CarUserControl> ().SetAssistantModelVisibility (true, false);
			}

			if (currentVehicle.steeringWheel != null) {
				currentVehicle.steeringWheel.SetActive (true);
			}

			MgNetworkPlayer.GetInstance().RemoveAuthority (currentVehicle.gameObject);
			if (currentVehicle.connectedChildren != null) {
				foreach (FarmEquipment childs in currentVehicle.connectedChildren) {
					MgNetworkPlayer.GetInstance().RemoveAuthority (childs.gameObject);
				}
			}
			activeVehicle = v;
			EventsManager.GetInstance ().HideVehicleButton (EventsManager.VehicleAction.Attach, networkPlayer);
			_cameraFollow.wantedDistance = 0;
			_cameraFollow.origWantedDistance = _cameraFollow.wantedDistance;
			// If no candidate was found, the player stays with the vehicle it already had.
			if (activeVehicle != null) {
				currentVehicle = activeVehicle;
			} else {
				activeVehicle = currentVehicle;
			}
			SetTPSView (activeVehicle);
		} else {
			// With nothing driven yet, the manager's next vehicle becomes both the candidate and
			// the current vehicle.
			activeVehicle = VehiclesManager.GetInstance ().GetNextVehicle ();
			currentVehicle = activeVehicle;
		}

		if (activeVehicle != null) {
			if (currentVehicle != null && currentVehicle.seatPosition != null) {
                // Places the player one unit along its up axis above the seat, the same offset
                // that SetVehicleAsParent uses.
                transform.position = currentVehicle.seatPosition.position + transform.up;
			}
			EventsManager.GetInstance ().VehicleChanged ();
			EnterVehicle ();
		}
	}

	/// <summary>
	/// Stored on the vehicle so that EnterVehicle can restore the camera and its blocked flag when
	/// the player re-enters.
	/// </summary>
	private void SaveCameraPosition() {
		currentVehicle.lastCameraPosition = playerCamera.transform.position;
		currentVehicle.cameraWasSnapped = _cameraFollow.cameraBlocked;
	}

	/// <summary>
	/// Requires currentVehicle to be set, as RaiseTool, LowerTool and DeattachTool do; only
	/// SendChildAction, StartAI and StopAI do nothing while on foot.
	/// </summary>
	public void SendAction(FarmVehicleAction action) {
		currentVehicle.SendAction (action) ;
	}

	/// <summary>
	/// Sends the action to each tool connected to the driven vehicle.
	/// </summary>
	public void SendChildAction(FarmVehicleAction action) {
		if (currentVehicle != null) {
			foreach (FarmEquipment childs in currentVehicle.connectedChildren) {
				childs.SendAction (action) ;
			}
		}
	}

	public void StartAI() {
		if (currentVehicle != null) {
			currentVehicle.CallCmdStartAI ();
		}
	}

	public void StopAI() {
		if (currentVehicle != null) {
			currentVehicle.CallCmdStopAI ();
		}
	}
	
	public void RaiseTool() {
		currentVehicle.RaiseTool() ;
	}

	public void LowerTool() {
		currentVehicle.LowerTool();
	}

	public void AttachTool() {
	}

	public void DeattachTool() {

		currentVehicle.DisconnectTool() ;
	}

	/// <summary>
	/// Order matters: currentVehicle is set first because the later steps read it. After the
	/// tutorial and animation are chosen by vehicle type, the camera is restored, inVehicle is set,
	/// the TPS view and layers applied and finally parenting is requested from the server.
	/// </summary>
	public void EnterVehicle() {
        if (activeVehicle != null) {
            currentVehicle = activeVehicle;
            if (!currentVehicle.isActive)
            {
                currentVehicle.StartVehicle();
            }

            if (activeVehicle.vehicleObject.vehicleType == FarmVehicle.FarmVehicleTypes.Tractor)
            {
                TutorialManager.GetInstance().TriggerTutorial("Tractor");
                SetPlayerAnimation("Tractor");
            }
			else if (activeVehicle.vehicleObject.vehicleType == FarmVehicle.FarmVehicleTypes.Harvester)
            {
                TutorialManager.GetInstance().TriggerTutorial("Harvester");
                SetPlayerAnimation("Harvester");
			}
			else if (activeVehicle.vehicleObject.vehicleType == FarmVehicle.FarmVehicleTypes.Other)
			{
                // Within the Other type, only the vehicle named "CTR 2000" uses the truck pose;
                // all others use the pickup pose.
                if (activeVehicle.vehicleObject.vehicleName == "CTR 2000") {
                    SetPlayerAnimation("Truck");
                } else {
                    SetPlayerAnimation("Pickup");
                }
            }
			
			// A zero vector means no camera position was saved for this vehicle yet.
			if (currentVehicle.lastCameraPosition != new Vector3(0,0,0)) {
				playerCamera.transform.position = currentVehicle.lastCameraPosition;
			}

			if (currentVehicle.cameraWasSnapped) {
				_cameraFollow.cameraBlocked = true;
			} else {
				_cameraFollow.cameraBlocked = false;
			}

			inVehicle = true;
			CameraPoint cp = activeVehicle.GetCameraPoint();
			SetTPSView(currentVehicle);

			if (cp.modelIsVisible) {
				activeVehicle.GetComponent<CarUserControl>().SetPlayerInFPS(false);
			} else {
				activeVehicle.GetComponent<CarUserControl>().SetPlayerInFPS(true);
			}

			SetLayerMaskInVehicle (cp.modelIsVisible);

			// Comparing with GetInstance limits the empty-tank popup to the local player's own
			// object.
			if (currentVehicle.currentFuel <= 0 && GetInstance() == this)
            {
				UIFuelPopup.GetInstance().Show();
			}

			// Sets the steering blend once now; Update keeps it current while seated.
			HandsInVehicleController(handsVisible);
			CmdSetVehicleAsParent (currentVehicle.gameObject);
		}
	}

	[Command]
	public void CmdSetVehicleAsParent (GameObject vehObject) {
		RpcSetVehicleAsParent (vehObject);
		_fpsController.enabled = false;
	}

	[ClientRpc]
	public void RpcSetVehicleAsParent (GameObject vehObject) {
		SetVehicleAsParent (vehObject);
	}

	/// <summary>
	/// Seats the player one unit above the seat with the seat's rotation and parents it there so it
	/// moves with the vehicle. NetworkTransform is turned off while parented, and ExitVehicle's RPC
	/// turns it back on.
	/// </summary>
	private void SetVehicleAsParent(GameObject vehObject) {
		_fpsController.enabled = false;
		GameObject seat = vehObject.GetComponent<Vehicle> ().seatPosition.gameObject ;
		transform.position = seat.transform.position + transform.up;
		transform.rotation = seat.transform.rotation;
		transform.SetParent (seat.transform) ;
		GetComponent<NetworkTransform> ().enabled = false;

		vehObject.GetComponent<Vehicle>().UpdatePhysicsLOD();
	}

    /// <summary>
    /// Clears all four vehicle bools first so at most one is true; an unknown name leaves all false
    /// and plays no state.
    /// </summary>
    private void SetPlayerAnimation(string vehicleType) {
        playerAnimator.SetBool("inTractor", false);
        playerAnimator.SetBool("inHarvester", false);
        playerAnimator.SetBool("inTruck", false);
        playerAnimator.SetBool("inPickup", false);
        switch (vehicleType) {
            case "Tractor":
                playerAnimator.SetBool("inTractor", true);
                playerAnimator.Play("DriveTractor");
                break;
            case "Harvester":
                playerAnimator.SetBool("inHarvester", true);
                playerAnimator.Play("DriveHarvester");
                break;
            case "Truck":
                playerAnimator.SetBool("inTruck", true);
                playerAnimator.Play("DriveTruck");
                break;
            case "Pickup":
                playerAnimator.SetBool("inPickup", true);
                playerAnimator.Play("DrivePickup");
                break;
        }
    }
    
    /// <summary>
    /// Walking uses the squared input length, so any nonzero axis counts; for example H 0.3 and V 0
    /// gives 0.09, which sets isWalking. In multiplayer only the local player reads input. While
    /// seated it needs currentVehicle set, because it reads seatPosition.
    /// </summary>
    void Update() {

		if (GameController.getInstance().muliplayerGame) {
			if (networkPlayer.isLocalPlayer) {
				float inputH = CrossPlatformInputManager.GetAxis ("Horizontal") ;
				float inputV = CrossPlatformInputManager.GetAxis ("Vertical") ;
				float inputMagnitude = inputH * inputH + inputV * inputV;

				if (inputMagnitude > 0f && !inVehicle) {
					playerAnimator.SetBool ("isWalking", true);
				} else {
					playerAnimator.SetBool ("isWalking", false);
				}

				if (inVehicle && currentVehicle.seatPosition != null) {
					HandsInVehicleController (handsVisible);
				}
			}
		}
		else {
			float inputH = CrossPlatformInputManager.GetAxis ("Horizontal") ;
			float inputV = CrossPlatformInputManager.GetAxis ("Vertical") ;
			float inputMagnitude = inputH * inputH + inputV * inputV;
			if (inputMagnitude > 0f && !inVehicle) {
				playerAnimator.SetBool ("isWalking", true);
			} else {
				playerAnimator.SetBool ("isWalking", false);
			}
			if (inVehicle && currentVehicle.seatPosition != null) {
				HandsInVehicleController (handsVisible) ;
			}
		}

		// For remote players, the label and shirt colour are re-applied whenever the upper-cased
		// network name differs from the label text, and the label is repositioned every frame.
		if (GameController.getInstance ().muliplayerGame && !isLocalPlayer && playerNameLabel != null) {
			MgNetworkPlayer netPlayer = GetComponent<MgNetworkPlayer>();
			if (netPlayer.playerName.ToUpper() != playerNameLabel.nameLabel.text) {
				playerNameLabel.SetName(uiLabelPos, netPlayer.playerName, FarmerColor.colors[netPlayer.playerColor]);
                
                foreach (Renderer part in colorChangingParts) {
                    part.material.color = FarmerColor.shirtColors[GetComponent<MgNetworkPlayer>().playerColor];                    
                }
            }
			playerNameLabel.SetPos();
		}
	}

    /// <summary>
    /// Removes the label clone that Init created for this remote player.
    /// </summary>
    void OnDestroy() {
        if (GameController.getInstance().muliplayerGame && !isLocalPlayer && playerNameLabel != null) {
            Destroy(playerNameLabel.gameObject);
		}
    }

	/// <summary>
	/// Sets only the model root and each skinned mesh's object; other children keep their layers.
	/// </summary>
	private void SetLayerMask(string layerName) {
		model.layer = LayerMask.NameToLayer(layerName);
		for(int i = 0; i < renders.Length; i++) {
			renders[i].gameObject.layer = LayerMask.NameToLayer(layerName);			
		}
	}

	/// <summary>
	/// Requires activeVehicle. For the local player or in single player: a visible model with AI
	/// off uses the Vehicle layer, a visible model with AI on uses the Player layer, and a hidden
	/// model uses the Player layer with driver hands in place of the steering wheel. Remote copies
	/// always use Player_Client without hands. Every branch sets the assistant model's visibility
	/// from the AI state.
	/// </summary>
	public void SetLayerMaskInVehicle(bool modelIsVisible) {
		bool aiOnOff = activeVehicle.GetComponent<CarUserControl>().GetIsAiControlled();

		if (GameController.getInstance().muliplayerGame) {
			if (isLocalPlayer) {
                if (modelIsVisible && !aiOnOff)
                {
					SetLayerMask("Vehicle");
					activeVehicle.GetComponent<CarUserControl>().SetAssistantModelVisibility(aiOnOff,false);
                    driverHands.SetActive(false);
                    handsVisible = false;
                    if (activeVehicle.steeringWheel != null)
                    {
                        activeVehicle.steeringWheel.SetActive(true);
                    }
                }
                else if (modelIsVisible)
                {
					SetLayerMask("Player");
					activeVehicle.GetComponent<CarUserControl>().SetAssistantModelVisibility(aiOnOff,false);
                    driverHands.SetActive(false);
                    handsVisible = false;
                    if (activeVehicle.steeringWheel != null)
                    {
                        activeVehicle.steeringWheel.SetActive(true);
                    }
                }
                else
                {
					SetLayerMask("Player");
					activeVehicle.GetComponent<CarUserControl>().SetAssistantModelVisibility(aiOnOff,false);
                    driverHands.SetActive(true);
                    handsVisible = true;
                    if (activeVehicle.steeringWheel != null)
                    {
                        activeVehicle.steeringWheel.SetActive(false);
                    }
                }
			} else {
				SetLayerMask("Player_Client");
				activeVehicle.GetComponent<CarUserControl>().SetAssistantModelVisibility(aiOnOff,false);
				driverHands.SetActive(false);
				handsVisible = false;
				if (activeVehicle.steeringWheel != null)
				{
					activeVehicle.steeringWheel.SetActive(true);
				}
			}
		} else {
            if (modelIsVisible && !aiOnOff)
            {
				SetLayerMask("Vehicle");
				activeVehicle.GetComponent<CarUserControl>().SetAssistantModelVisibility(aiOnOff,false);
                driverHands.SetActive(false);
                handsVisible = false;
                if (activeVehicle.steeringWheel != null)
                {
                    activeVehicle.steeringWheel.SetActive(true);
                }
            }
            else if (modelIsVisible)
            {
				SetLayerMask("Player");
				activeVehicle.GetComponent<CarUserControl>().SetAssistantModelVisibility(aiOnOff,false);
                driverHands.SetActive(false);
                handsVisible = false;
                if (activeVehicle.steeringWheel != null)
                {
                    activeVehicle.steeringWheel.SetActive(true);
                }
            }
            else
            {
				SetLayerMask("Player");
				activeVehicle.GetComponent<CarUserControl>().SetAssistantModelVisibility(aiOnOff,false);
                driverHands.SetActive(true);
                handsVisible = true;
                if (activeVehicle.steeringWheel != null)
                {
                    activeVehicle.steeringWheel.SetActive(false);
                }
            }
		}
	}

	/// <summary>
	/// Runs in Awake and on every settings change. Graphics quality 0, 1 and 2 map to far and near
	/// radii of 80 and 40, 110 and 70, and 140 and 100; any other value leaves the radii unchanged.
	/// It also refreshes steeringType.
	/// </summary>
	public void SetAITriggerSize() {
		int qualityAssistantAI = GameSettings.GetInstance().GetGraphicsQuality ();
		steeringType = GameSettings.GetInstance ().GetSteeringType ();
		switch (qualityAssistantAI) {
		case 0:
			AITriggerFar.radius = 80f;
			AITrigger.radius = 40f;
			break;
		case 1:
			AITriggerFar.radius = 110f;
			AITrigger.radius = 70f;
			break;
		case 2:
			AITriggerFar.radius = 140f;
			AITrigger.radius = 100f;
			break;
		}
	}

	/// <summary>
	/// Reverses EnterVehicle: stops the vehicle, saves the camera, restores on-foot layers, the
	/// wheel and animation bools, picks a clear exit spot, asks the server to unparent, drops
	/// authority and clears both vehicle fields.
	/// </summary>
	public void ExitVehicle() {
		if (currentVehicle != null) {
			currentVehicle.StopVehicle ();
			SaveCameraPosition ();
		}
		_cameraFollow.cameraBlocked = false;
		if (GameController.getInstance ().muliplayerGame) {
			if (isLocalPlayer) {
				SetLayerMask ("Player");
			} else {
				SetLayerMask ("Player_Client");
			}
		} else {
			SetLayerMask ("Player");
		}
		driverHands.SetActive (false);
		if (currentVehicle != null && currentVehicle.steeringWheel != null) {
			currentVehicle.steeringWheel.SetActive (true);
		}
		inVehicle = false;

        playerAnimator.SetBool("inTractor", false);
        playerAnimator.SetBool("inHarvester", false);
        playerAnimator.SetBool("inTruck", false);
        playerAnimator.SetBool("inPickup", false);

		if (currentVehicle != null) {
			// activeVehicle still holds the vehicle being left here, because it is cleared only
			// near the end.
			currentVehicle.GetComponent<CarUserControl>().SetAssistantModelVisibility(activeVehicle.GetComponent<CarUserControl>().GetIsAiControlled(),true);
		}
        if (currentVehicle != null) {
            // The first choice lies on the vehicle's left; for example, an exitCheckDistance of 2
            // tests a capsule 2 units left of exitPoint and 1 unit up, as tall and wide as the
            // CharacterController. If that capsule hits mask, the player is placed on the right
            // side instead, 2 units up.
            Vector3 exitpoint = currentVehicle.exitPoint.position - currentVehicle.transform.right * currentVehicle.exitCheckDistance + gameObject.transform.up;
           if (Physics.CheckCapsule(exitpoint + _ctrl.height/2 * Vector3.up, exitpoint - _ctrl.height/2 * Vector3.up, _ctrl.radius, mask, QueryTriggerInteraction.Ignore)) {
				transform.position = currentVehicle.exitPoint.position+ currentVehicle.transform.right * currentVehicle.exitCheckDistance + gameObject.transform.up*2;
			}
			else {
				transform.position = currentVehicle.exitPoint.position - currentVehicle.transform.right * currentVehicle.exitCheckDistance + gameObject.transform.up*2;
			}
            CmdClearVehicleParent(currentVehicle.gameObject);
            MgNetworkPlayer.GetInstance().RemoveAuthority (currentVehicle.gameObject);
			if (currentVehicle.connectedChildren != null) {
				foreach (FarmEquipment childs in currentVehicle.connectedChildren) {
					MgNetworkPlayer.GetInstance().RemoveAuthority (childs.gameObject);
				}
			}
		}

		SetFPSView();
		currentVehicle = null;
		activeVehicle = null;

        // Zeroes the steering axes so that the last input in the vehicle does not carry over into
        // walking.
        CrossPlatformInputManager.VirtualAxisReference ("Vertical").Update (0);
        CrossPlatformInputManager.VirtualAxisReference ("Horizontal").Update (0);

        // Sets the ambient level back to 0, undoing the -40 that the inside camera applies.
        if (AudioManager.GetInstance() != null)
        {
			AudioManager.GetInstance().ambientMixer.SetFloat("master", 0);
        }
    }

	[Command]
	private void CmdClearVehicleParent(GameObject vehObject) {
		RpcClearVehicleParent (vehObject);
	}

	[ClientRpc]
	private void RpcClearVehicleParent(GameObject vehObject) {
		_fpsController.enabled = true;
		transform.LookAt (vehObject.transform.position  + gameObject.transform.up);
		transform.position = transform.position - gameObject.transform.up;
		transform.localRotation = Quaternion.identity;
		transform.SetParent (null);
		GetComponent<NetworkTransform> ().enabled = true; 
	}

	/// <summary>
	/// Works only on foot: a Vehicle-tagged collider must have a Vehicle parent, otherwise it is
	/// logged as an analytics error. A vehicle becomes the candidate only if none is held yet and
	/// it is not already current. Tutorial triggers are matched by collider name.
	/// </summary>
	void OnTriggerEnter(Collider col){
		if (col.CompareTag ("Vehicle") && currentVehicle == null) {
			if (col.transform.parent == null || 
			    col.transform.parent.GetComponent<Vehicle> () == null) {
				GoogleAnalyticsV3.instance.LogEvent ("Player.OnTriggerEnter error", col.name, "error", 0);
			} else {
				Vehicle vehicleInCollider = col.gameObject.GetComponentInParent<Vehicle> ();
				CarUserControl vehicleInColliderCarUserControl = vehicleInCollider.GetComponent<CarUserControl> ();
				
				if (activeVehicle == null) {
					if(vehicleInCollider == null || (vehicleInCollider != null && !vehicleInColliderCarUserControl.isCurrent)) {
						activeVehicle = col.transform.parent.GetComponent<Vehicle> ();
						EventsManager.GetInstance().ShowVehicleButton (activeVehicle, EventsManager.VehicleAction.Enter, networkPlayer) ;     
					}
				}
			}
		}

        if (col.name == "FieldTutorialTrigger") {
            TutorialManager.GetInstance().TriggerTutorial("Field");
        }
        if (col.name == "SaleTutorialTrigger") {
            TutorialManager.GetInstance().TriggerTutorial("Buyer");
        }
	}

	/// <summary>
	/// Leaving any Vehicle-tagged collider while on foot hides the Enter button and clears the
	/// candidate, whichever vehicle that collider belongs to.
	/// </summary>
	void OnTriggerExit(Collider col){
        if (col.CompareTag ("Vehicle") && currentVehicle == null) {
            EventsManager.GetInstance ().HideVehicleButton (EventsManager.VehicleAction.Enter, networkPlayer);
            activeVehicle = null;
        }
    }

	/// <summary>
	/// Returns the occupied vehicle, not the candidate held in activeVehicle.
	/// </summary>
	public Vehicle GetActiveVehicle() {
		return currentVehicle;
	}

	/// <summary>
	/// Drives the "Blend" value of the hands animator when hands are visible, otherwise of the body
	/// model. The value comes from the AI steering value when AI drives, from mArrowSteer with
	/// ARROWS steering, and from the Horizontal axis otherwise. It requires currentVehicle to be
	/// set.
	/// </summary>
	public void HandsInVehicleController(bool handsInVehicle) {
		if (GetActiveVehicle ().GetComponent<CarUserControl> ().GetIsAiControlled ()) {
			if (handsInVehicle) {
				driverHands.GetComponent<Animator>().SetFloat ("Blend", GetActiveVehicle ().GetComponent<CarUserControl> ().GetSteeringValue()) ;
			} else {
				model.GetComponent<Animator>().SetFloat ("Blend", GetActiveVehicle ().GetComponent<CarUserControl> ().GetSteeringValue()) ;
			}
		} else {
			if (steeringType != (int)GameSteeringType.SteeringType.ARROWS) {
				if (handsInVehicle) {
					driverHands.GetComponent<Animator>().SetFloat ("Blend", CrossPlatformInputManager.GetAxis ("Horizontal")) ;
				} else {
					model.GetComponent<Animator>().SetFloat ("Blend", CrossPlatformInputManager.GetAxis ("Horizontal")) ;
				}
			} else {
				if (handsInVehicle) {
					driverHands.GetComponent<Animator>().SetFloat ("Blend", activeVehicle.GetComponent<CarUserControl>().mArrowSteer) ;
				} else {
					model.GetComponent<Animator>().SetFloat ("Blend", activeVehicle.GetComponent<CarUserControl>().mArrowSteer) ;
				}
			}
		}
	}

	/// <summary>
	/// Reads persistentDataPath + "/player" + slot + ".mg"; for example, slot 2 gives player2.mg.
	/// If no file exists it does nothing, and any exception is reported rather than rethrown.
	/// </summary>
	public void Load (int slot) {
		string path = Application.persistentDataPath + "/player" + slot + ".mg" ;
		
		if (MGFile.Exists(path, false)) {
            try {
                Player.PlayerData data = MGFile.Load<Player.PlayerData>(path, false) ;
                // A saved in-vehicle state picks the vehicle nearest the saved position; dist
                // stays MaxValue only when the manager has no vehicles, and then no enter is
                // requested.
                if (data.isInVehicle) {
                    float dist = float.MaxValue;
                    float distVeh = float.MaxValue;
                    Vector3 playerPos = data.getPosition();
                    for (int j = 0; j < VehiclesManager.GetInstance().vehicles.Count; j++) {
                        distVeh = Vector3.Distance(VehiclesManager.GetInstance().vehicles[j].transform.position, playerPos);
                        if (distVeh < dist) {
                            activeVehicle = VehiclesManager.GetInstance().vehicles[j];
                            dist = distVeh;
                        }
                    }
                    if (dist != float.MaxValue) {
                        MgNetworkPlayer.GetInstance().CallCmdEnterVehicle();
                        EventsManager.GetInstance().HideVehicleButton(EventsManager.VehicleAction.Enter, GetInstance().networkPlayer);
                    }
                } else {
                    transform.rotation = data.getRotation();
                    transform.position = data.getPosition();
                }
            } catch (Exception e) {
                ErrorEventsManager.GetInstance().GameException("Load player data general error", e.Message, e.StackTrace);
            }
		}
	}

	/// <summary>
	/// In a vehicle it stores the vehicle's position and leaves the rotation at zero; Load ignores
	/// the rotation in that case.
	/// </summary>
	public void Save(int slot) {
		data = new Player.PlayerData ();

		if (currentVehicle != null) {
            data.isInVehicle = true;
            data.position_x = currentVehicle.transform.position.x;
            data.position_y = currentVehicle.transform.position.y;
            data.position_z = currentVehicle.transform.position.z;
        } else {
			data.isInVehicle = false;
			data.position_x = transform.position.x;
			data.position_y = transform.position.y;
			data.position_z = transform.position.z;

			// Stores the raw quaternion components, not Euler angles, which getRotation rebuilds
			// in the same order.
			data.rotation_x = transform.rotation.x;
			data.rotation_y = transform.rotation.y;
			data.rotation_z = transform.rotation.z;
			data.rotation_w = transform.rotation.w;
		}

		string path = Application.persistentDataPath + "/player" + slot + ".mg" ;
		MGFile.Save<Player.PlayerData> (data, path,false) ;
	}

	[Serializable]
	public class PlayerData {
		public float position_x;
		public float position_y;
		public float position_z;
		
		public float rotation_x; 
		public float rotation_y; 
		public float rotation_z; 
		public float rotation_w; 
		
		public PlayerData() { }
		
		public Vector3 getPosition() {
			Vector3 pos = new Vector3(position_x, position_y, position_z);
			return pos;
		}
		
		public Quaternion getRotation() {
			Quaternion rot = new Quaternion(rotation_x, rotation_y, rotation_z, rotation_w);
			return rot;
		}
		
		public bool isInVehicle;
	}
}
