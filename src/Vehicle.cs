/*
 * Runs a networked farm vehicle: fuel use, lights, attaching and lowering tools, coin-paid AI
 * driving and physics level of detail. Player actions such as ConnectTool and DisconnectTool go
 * through a CallCmd wrapper to the server, which replays them to clients through a ClientRpc, so
 * each client updates connectedChildren, slots and the tool connection the same way. currentFuel
 * and isAIController are SyncVars whose Network setters mark dirty bits 2 and 4, which OnSerialize
 * and OnDeserialize read to send only changed values. Two coroutines run on timers (FuelConsuption
 * every 30 seconds, AICoroutine every 10), while Update animates tool height and checks physics
 * LOD every physicsLodCheckTime seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.Vehicles.Car;
using UnityStandardAssets.Utility;
using UnityEngine.Networking;

/// <summary>
/// Relies on inherited FarmEquipment state: connectedChildren, vehicleObject (capacity, power,
/// connection types), isActive and needUpdate are read and written here but not declared in this
/// class.
/// </summary>
public class Vehicle : FarmEquipment
{


    /// <summary>
    /// Set when the vehicle enters an unlocked Field_AI trigger and passed to
    /// CarUserControl.StartAIControl by StartAI; leaving the trigger does not clear it.
    /// </summary>
    public Field activeField;
    /// <summary>
    /// One entry per attached tool, added in RpcAddConnectedChild and emptied in DeactivateTools;
    /// CanAttach refuses a tool whose slotType already appears here.
    /// </summary>
    public List<FarmEquipment.VehicleSlot> slots = new List<FarmEquipment.VehicleSlot>();
    public bool toolsActivated;

    public VehicleLight[] lights;
    public GameObject[] additionalLights;
    /// <summary>
    /// When set, entering or leaving a Field trigger activates or deactivates this tool, but only
    /// if aiControler is assigned; when null, leaving a VehicleTool trigger hides the Attach
    /// button.
    /// </summary>
    public FieldTool fieldTool;

    /// <summary>
    /// Cleared, and the Attach button hidden, when the vehicle leaves a VehicleTool trigger while
    /// fieldTool is null.
    /// </summary>
    FieldTool fieldToolToConnect;

    [HideInInspector]
    public Vector3 centerOfMass;

    /// <summary>
    /// Each animator gets its "Height" float set to toolHeight every frame while a raise or lower
    /// runs; emptied in DeactivateTools.
    /// </summary>
    public List<Animator> connectionAnimator;
    public string id = string.Empty;

    public VehicleConnection[] toolConnections;
    /// <summary>
    /// True from RpcDisconnectTool until DeactivateTools finishes; it makes LowerTool start the
    /// lower animation even when no child asks for one.
    /// </summary>
    bool disconnecting = false;
    bool _isAnimating = false;
    /// <summary>
    /// Either "Raise" or "Lower"; picks the branch Update steps while isAnimating is true.
    /// </summary>
    string animationType;
    /// <summary>
    /// Kept in the range 0 to 1 by Update: 1 is fully raised, 0 fully lowered.
    /// </summary>
    public float toolHeight;
    [HideInInspector]
    public float topSpeedReduction = 1;

    [SyncVar]
    public int currentFuel = 100;

    /// <summary>
    /// Fuel seen at the previous fuel tick, so the low-fuel notice fires only on the tick where
    /// fuel drops to the threshold, not on later ticks that stay there.
    /// </summary>
    float oldFuel;

    public Transform seatPosition;
    public GameObject steeringWheel;

    public CameraPoint[] cameraPoints;
    /// <summary>
    /// Index into cameraPoints; GetNextCameraPoint wraps it back to 0.
    /// </summary>
    int _currentCameraPoint = 0;

    [HideInInspector]
    public CarController car;

    [HideInInspector]
    public EVP.VehicleController vehicle;
    [SyncVar]
    public bool isAIController = false;
    public WaypointProgressTracker aiTracker;
    public CarAIControl aiControler;

    /// <summary>
    /// True between entering and leaving an unlocked Field_AI trigger; isAIReady uses it as a
    /// shortcut before testing field bounds.
    /// </summary>
    private bool onField = false;

    [HideInInspector]
    public Vector3 lastCameraPosition;
    public bool cameraWasSnapped = false;

    /// <summary>
    /// Building that AI refuelling draws from when the AIAutoFuel upgrade is active.
    /// </summary>
    public FarmBuilding fuelContainer;

    private List<CargoProduct> unloadProducts = new List<CargoProduct>();

    private int direction = -1;

    private Rigidbody mRigidbody;

	public bool usePhysicsLod = true;

	/// <summary>
	/// Accumulates Time.deltaTime and is reset to 0 after each LOD check and by every
	/// SetPhysicsSimplified call.
	/// </summary>
	private float mPhysicsLodCheckTimer = 0;

	public WheelCollider[] wheelColliders;

	/// <summary>
	/// True while the rigidbody is kinematic and the driving controller and wheel colliders are
	/// off.
	/// </summary>
	private bool mIsPhysicsSimplified;

	/// <summary>
	/// Distance from the nearest player beyond which an AI-driven vehicle drops to simplified
	/// physics.
	/// </summary>
	const float aiLodDistance = 50f;
	/// <summary>
	/// Same limit for vehicles not under AI, much shorter than the AI one.
	/// </summary>
	const float physicsLodDistance = 7f;

	public float physicsLodCheckTime = 1f;

	/// <summary>
	/// Linear velocity stored by PauseVehicle and put back by ResumeVehicle.
	/// </summary>
	private Vector3 velocity = Vector3.zero;

	public Transform exitPoint;

	public float exitCheckDistance = 2;

	public bool isRedOn;

	[HideInInspector]
	public float notificationTime;

	public float notificationInterval = 5f;

	/// <summary>
	/// Cached position of fuelContainer in the network manager's buildings array, found on the
	/// first AI refuel; -1 means not yet found.
	/// </summary>
	private int buildingInd = -1;
	/// <summary>
	/// Cached position of the fuel product in fuelContainer.buildingProducts; -1 means not yet
	/// found.
	/// </summary>
	private int prodInd = -1;

	/// <summary>
	/// Message ids for each Command and ClientRpc, assigned in the static constructor; the Call
	/// methods write them and the registered Invoke handlers are looked up by them, so they must
	/// match on every peer.
	/// </summary>
	private static int kCmdCmdSetFuel;
	private static int kCmdCmdStartAI;
	private static int kCmdCmdStopAI;
	private static int kCmdCmdSetVehicleCurrent;
	private static int kRpcRpcSendExitEnterEvents;
	private static int kCmdCmdAddConnectedChild;
	private static int kRpcRpcAddConnectedChild;
	private static int kCmdCmdDisconnectTool;
	private static int kRpcRpcDisconnectTool;

	[Command]
	public void CmdSetFuel(int f)
	{
		// Runs on the server; with a capacity of 100, a request of -1 stores 0 and a request of
		// 120 stores 100.
		NetworkcurrentFuel = Mathf.Clamp(f, 0, vehicleObject.fuel);
	}

	public bool IsPhysicsSimplified
	{
		get
		{
			return mIsPhysicsSimplified;
		}
	}

	public bool isAnimating
	{
		get
		{
			return _isAnimating;
		}
		set
		{
			_isAnimating = value;
		}
	}

	/// <summary>
	/// Draws the direction of motion as a unit ray 5 units above the vehicle; a stopped vehicle has
	/// zero velocity, so the ray has no length.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawRay(transform.position + transform.up * 5f, gameObject.GetComponent<Rigidbody>().velocity.normalized);
	}

	/// <summary>
	/// Caches the controllers and the rigidbody; SetPhysicsSimplified uses mRigidbody, so LOD
	/// changes need Init to have run first. Lights follow the DayCycle state, defaulting to off
	/// when there is no DayCycle, and a vehicle already flagged as AI asks the server to restart
	/// its AI.
	/// </summary>
	public override void Init()
	{
		car = gameObject.GetComponent<CarController>();
		vehicle = gameObject.GetComponent<EVP.VehicleController>();
		mRigidbody = GetComponent<Rigidbody>();

		vehicleObject.isOutside = true;

		if (DayCycle.GetInstance() != null)
		{
			if (DayCycle.GetInstance().isDay)
			{
				SetLightOff();
			}
			else
			{
				SetLightOn();
			}
		}
		else
		{
			SetLightOff();
		}

		if (isAIController)
		{
			CallCmdStartAI();
		}
	}


	/// <summary>
	/// Subscribes to day and night light events; OnDisable removes the same handlers so a disabled
	/// vehicle stops reacting to them.
	/// </summary>
	public void OnEnable()
	{
		EventsManager.OnDayStartForLights += SetLightOff;
		EventsManager.OnNightStartForLights += SetLightOn;
		GameSettings.OnGameSettingsChanged += GameSettingsChanged;

		// Vehicles without an assigned exit point use their own transform.
		if (exitPoint == null)
		{
			exitPoint = transform;
		}


	}

	public void OnDisable()
	{
		EventsManager.OnDayStartForLights -= SetLightOff;
		EventsManager.OnNightStartForLights -= SetLightOn;
		GameSettings.OnGameSettingsChanged -= GameSettingsChanged;
	}

	void GameSettingsChanged()
	{
	}

	/// <summary>
	/// Skips null entries in lights, as SetLightOff does.
	/// </summary>
	void SetLightOn()
	{
		foreach (VehicleLight l in lights)
		{
			if (l != null)
			{
				l.TurnOn();
			}
		}
	}

	void SetLightOff()
	{
		foreach (VehicleLight l in lights)
		{
			if (l != null)
			{
				l.TurnOff();
			}
		}
	}

	/// <summary>
	/// The isRedOn guard makes repeated calls do nothing until SetRedLightOff runs.
	/// </summary>
	public void SetRedLightOn()
	{
		if (isRedOn == false)
		{
			isRedOn = true;
			foreach (VehicleLight l in lights)
			{
				l.TurnOnRed();
			}
		}
	}

	public void SetRedLightOff()
	{
		if (isRedOn == true)
		{
			isRedOn = false;
			foreach (VehicleLight l in lights)
			{
				l.TurnOffRed();
			}
		}
	}

	/// <summary>
	/// Measures from each player's model transform to this vehicle; returns float.MaxValue when
	/// there are no non-null player objects.
	/// </summary>
	float GetMinDistFromPlayers()
	{
		float minDist = float.MaxValue;
		for (int i = 0; i < MgNetworkManager.GetInstance().PlayerObjects.Count; ++i)
		{
			GameObject playerObject = MgNetworkManager.GetInstance().PlayerObjects[i];
			if (playerObject != null)
			{
				float dist = Vector3.Distance(playerObject.GetComponent<Player>().model.transform.position, transform.position);
				if (dist < minDist)
				{
					minDist = dist;
				}
			}
		}
		return minDist;
	}

	void SetPhysLodFromDist(float minDist, float lodDist)
	{
		// Example: a vehicle not under AI with its nearest player 10 units away uses lodDist 7, so
		// 10 > 7 simplifies physics; at 5 units it is restored. MaxValue (no players) always keeps
		// full physics.
		if (minDist > lodDist && minDist != float.MaxValue)
		{
			if (!mIsPhysicsSimplified)
			{
				SetPhysicsSimplified (true);
			}
		}
		else
		{
			if (mIsPhysicsSimplified)
			{
				SetPhysicsSimplified (false);
			}
		}
	}

	/// <summary>
	/// Public entry for forcing the physics mode directly, bypassing the distance check.
	/// </summary>
	public void SetPhysSimplified(bool active) {
		SetPhysicsSimplified (active);
	}

	/// <summary>
	/// With physicsLodCheckTime of 1 the distance test runs about once a second rather than every
	/// frame.
	/// </summary>
	void CheckPhysicsLod()
	{
		mPhysicsLodCheckTimer += Time.deltaTime;

		if(mPhysicsLodCheckTimer > physicsLodCheckTime)
		{
			UpdatePhysicsLOD ();
			mPhysicsLodCheckTimer = 0;
		}
	}

	/// <summary>
	/// Chooses the distance limit by AI state, so an AI-driven vehicle keeps full physics farther
	/// from players.
	/// </summary>
	public void UpdatePhysicsLOD()
	{
		float minDist = GetMinDistFromPlayers ();
		if (!isAIController)
		{
			SetPhysLodFromDist (minDist, physicsLodDistance);
		}
		else
		{
			SetPhysLodFromDist (minDist, aiLodDistance);
		}
	}

	/// <summary>
	/// Simplifying makes the rigidbody kinematic and disables the EVP controller and every wheel
	/// collider; passing false turns them all back on. The timer reset delays the next automatic
	/// check by a full interval.
	/// </summary>
	void SetPhysicsSimplified(bool active)
	{
		mIsPhysicsSimplified = active;
		mRigidbody.isKinematic = active;
		mPhysicsLodCheckTimer = 0;
		GetComponent<EVP.VehicleController> ().enabled = !active;

		if (wheelColliders != null)
		{
			for (int i = 0; i < wheelColliders.Length; ++i)
			{
				wheelColliders [i].enabled = !active;
			}
		}
	}

    public void Start()
    {
        centerOfMass = new Vector3(0.0f, 0.0f, 0.0f);
        // Records the rigidbody's center of mass before the base class starts.
        centerOfMass = this.GetComponent<Rigidbody>().centerOfMass;

        base.Start();

        // A parked vehicle not under AI is stopped in single player, or on the host in
        // multiplayer, so it starts inactive with zero velocity and lights off.
        if (!isAIController && Player.GetInstance() != null)
        {
            if (!GameController.getInstance().muliplayerGame || Player.GetInstance().networkPlayer.isServer)
            {
                StopVehicle();
            }
        }
    }

    /// <summary>
    /// The vehicle itself has no activate or deactivate behaviour; tools are switched through
    /// fieldTool and connectedChildren instead.
    /// </summary>
    public override void Activate()
    {

    }

    public override void Deactivate()
    {

    }

    /// <summary>
    /// Returns null when the vehicle has no camera points.
    /// </summary>
    public CameraPoint GetCameraPoint()
    {
        if (cameraPoints.Length > 0)
        {
            return cameraPoints[_currentCameraPoint];
        }

        return null;
    }

    /// <summary>
    /// Cycles through the points: with 3 points, index 2 advances to 3 and wraps to 0. With none,
    /// the index resets to 0 and null is returned.
    /// </summary>
    public CameraPoint GetNextCameraPoint()
    {
        _currentCameraPoint++;
        if (_currentCameraPoint >= cameraPoints.Length)
        {
            _currentCameraPoint = 0;
        }

        return GetCameraPoint();
    }

    /// <summary>
    /// The first connected child with isAIEnabled decides the result: true if the vehicle is
    /// already flagged on a field, otherwise true only if its position is inside the box collider
    /// bounds of the nearest field. Without such a child the result is false.
    /// </summary>
    public bool isAIReady()
    {

        foreach (FarmEquipment child in connectedChildren)
        {
            if (child.vehicleObject.isAIEnabled)
            {
                if (onField)
                {
                    return onField;
                }
                else
                {
                    Field nearestField = Fields.GetInstance().GetNearestField();
                    if (nearestField != null)
                    {
                        BoxCollider bc = nearestField.GetComponent<BoxCollider>();
                        return bc.bounds.Contains(transform.position);
                    }

                    return false;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Largest aiSize among connected children, or 0 when none are connected.
    /// </summary>
    public int getAIRange()
    {
        int aiSize = 0;
        foreach (FarmEquipment child in connectedChildren)
        {
            if (child.vehicleObject.aiSize > aiSize)
            {
                aiSize = child.vehicleObject.aiSize;
            }
        }

        return aiSize;

    }

    /// <summary>
    /// Requires at least 20 coins but charges nothing yet; AICoroutine takes the first 20 after 10
    /// seconds. The coroutine is started by name so StopAI can stop it by name.
    /// </summary>
    public void StartAI()
    {
        if (MGPaymentSystem.getInstance().getCoins() < 20)
        {
            MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.AI_NOMONEY);

        }
        else
        {
            NetworkisAIController = true;
            StartCoroutine("AICoroutine");

            gameObject.GetComponent<CarUserControl>().StartAIControl(activeField);
        }
    }

    /// <summary>
    /// Server side of CallCmdStartAI, so the SyncVar and coroutine change on the server.
    /// </summary>
    [Command]
    public void CmdStartAI()
    {
        StartAI();
    }
    /// <summary>
    /// Clears the AI flag, stops the charging coroutine and hands control back from CarUserControl.
    /// </summary>
    public void StopAI()
    {
        NetworkisAIController = false;
        StopCoroutine("AICoroutine");
        gameObject.GetComponent<CarUserControl>().StopAIControl();
    }

    [Command]
    public void CmdStopAI()
    {
        StopAI();
    }

    /// <summary>
    /// Charges 20 coins every 10 seconds while AI drives. Example: starting with 50 coins, ticks
    /// leave 30, then 10, and the third tick finds fewer than 20, sends AI_NOMONEY and calls
    /// StopAI, which stops this coroutine.
    /// </summary>
    IEnumerator AICoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(10);
            int coins = MGPaymentSystem.getInstance().getCoins();
            if (coins >= 20)
            {
                MGPaymentSystem.getInstance().addCoins(-20);
            }
            else
            {
                MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.AI_NOMONEY);
                StopAI();
            }
        }
    }

    /// <summary>
    /// Saves only linear velocity before zeroing it; angular velocity is zeroed and not saved. The
    /// input sent is the same one StopVehicle sends.
    /// </summary>
    public void PauseVehicle()
    {
        isActive = false;
        velocity = gameObject.GetComponent<Rigidbody>().velocity;
        gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
        gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

        CarUserControl user = GetComponent<CarUserControl>();
        if (user != null)
        {
            user.CallCmdSetInput(0f, 1, 1, 0);
        }

    }

    /// <summary>
    /// Restores the saved velocity and sends all-zero input.
    /// </summary>
    public void ResumeVehicle()
    {
        isActive = true;
        gameObject.GetComponent<Rigidbody>().velocity = velocity;
        CarUserControl user = GetComponent<CarUserControl>();
        if (user != null)
        {
            user.CallCmdSetInput(0f, 0f, 0f, 0);
        }

    }


    [Command]
    void CmdSetVehicleCurrent(bool current)
    {
        // Runs on the server: marks whether a player is in the vehicle, then tells all clients so
        // they raise the matching enter or exit event.
        GetComponent<CarUserControl>().NetworkisCurrent = current;
        CallRpcSendExitEnterEvents(current);
    }

    [ClientRpc]
    void RpcSendExitEnterEvents(bool current)
    {
        // false raises the exit event, true the enter event, on each client.
        if (!current)
        {
            EventsManager.GetInstance().OtherPlayerExitVehicle(this);
        }
        else
        {
            EventsManager.GetInstance().OtherPlayerEnterVehicle(this);
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds until the authority requested in StartVehicle arrives, because
    /// sending the command needs it.
    /// </summary>
    IEnumerator WaitAndSetCurrent(bool current)
    {
        while (!hasAuthority)
        {
            yield return new WaitForSeconds(0.1f);
        }
        CallCmdSetVehicleCurrent(current);

    }

    public void StartVehicle()
    {
        // Asks for authority over the vehicle and every connected tool before any commands are
        // sent for them.
        MgNetworkPlayer.GetInstance().GetAuthority(gameObject);

        //start with tools if any are connected
        foreach (FarmEquipment child in connectedChildren)
        {
            if (child != null)
            {
                MgNetworkPlayer.GetInstance().GetAuthority(child.gameObject);
            }
        }

        // For each connected tool, announces it and shows GoDown while hiding Raise, so the UI
        // matches tools that were attached before entering.
        foreach (FarmEquipment child in connectedChildren)
        {
            if (child != null)
            {
                EventsManager.GetInstance().ConnectTool(child.vehicleObject, this);
                EventsManager.GetInstance().ShowVehicleButton(this, EventsManager.VehicleAction.GoDown, Player.GetInstance().networkPlayer);
                EventsManager.GetInstance().HideVehicleButton(EventsManager.VehicleAction.Raise, Player.GetInstance().networkPlayer);
            }
        }

        // With an empty tank the vehicle is not activated and no fuel is burnt.
        if (currentFuel > 0)
        {
            needUpdate = true;
            isActive = true;

            // Stopping first keeps a single fuel coroutine running when StartVehicle is called
            // again.
            StopCoroutine("FuelConsuption");
            StartCoroutine("FuelConsuption");

        }

        CarUserControl user = GetComponent<CarUserControl>();
        if (user != null)
        {
			//before userControl sets lights and velocity add some delay to it
			StartCoroutine ("WaitAndSetCurrent", true);
			user.CallCmdSetInput(0f, 0f, 0f, 0);
        }

        LightsOn(true);
    }

    /// <summary>
    /// Stops movement and lights, and marks the vehicle as no longer current on the server.
    /// </summary>
    public void StopVehicle()
    {
        isActive = false;
        gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
        gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

        // Under AI the fuel coroutine keeps running after the player leaves, since the AI is still
        // driving.
        if (!isAIController)
        {
            StopCoroutine("FuelConsuption");
        }

        CarUserControl user = GetComponent<CarUserControl>();
        if (user != null)
        {
            CallCmdSetVehicleCurrent(false);
            user.CallCmdSetInput(0f, 1, 1, 0);
        }

        LightsOn(false);
    }

    /// <summary>
    /// Every 30 seconds, on the server or in single player only, burns fuel, handles an empty tank
    /// and warns on low fuel. On the server CallCmdSetFuel runs CmdSetFuel directly, so currentFuel
    /// is already updated when the checks below read it.
    /// </summary>
    IEnumerator FuelConsuption()
    {
        while (true)
        {

            yield return new WaitForSeconds(30);

            if (!GameController.getInstance().muliplayerGame || MgNetworkPlayer.GetInstance().isServer)
            {

                // One unit per tick while throttle is nonzero, none while idle: 50 fuel and
                // constant throttle reach 0 after 50 ticks, about 25 minutes.
                int fuelBurnt = 1;
                if (GetComponent<EVP.VehicleController>().throttleInput == 0)
                {
                    fuelBurnt = 0;
                }
                CallCmdSetFuel(currentFuel - fuelBurnt);
                needUpdate = true;
                EventsManager.GetInstance().VehicleFuelChanged();

                if (currentFuel <= 0)
                {
                    // An empty AI vehicle refuels from fuelContainer only if the AIAutoFuel
                    // upgrade is active and the container has fuel; otherwise it sends AI_NOFUEL,
                    // shows the fuel popup to its driver and stops AI.
                    if (isAIController)
                    {
                        FarmBuildingUpgrade upgr = FarmBuildingUpgrade.GetUpgrade("AIAutoFuel");
                        if (upgr.IsActive())
                        {

                            BuildingProduct fuel = fuelContainer.GetProduct();
                            if (fuel.amount > 0)
                            {
                                if (buildingInd == -1)
                                {
                                    FarmBuilding[] buildings = NetworkManager.singleton.GetComponent<MgNetworkManager>().buildings;
                                    for (int i = 0; i < buildings.Length; i++)
                                    {
                                        if (buildings[i] == fuelContainer)
                                        {
                                            buildingInd = i;
                                            break;
                                        }
                                    }
                                }
                                if (prodInd == -1)
                                {
                                    for (int i = 0; i < fuelContainer.buildingProducts.Count; i++)
                                    {
                                        if (fuelContainer.buildingProducts[i] == fuel)
                                        {
                                            prodInd = i;
                                            break;
                                        }
                                    }
                                }

                                // yield break ends the whole fuel coroutine, not just this tick,
                                // if either index could not be found.
                                if (buildingInd == -1 || prodInd == -1)
                                {
                                    yield break;
                                }

                                // Sends the vehicle's netId with the cached building and product
                                // indices and an amount of 1.
                                MgNetworkPlayer.GetInstance().CallCmdGetFuelFromBuilding(GetComponent<NetworkIdentity>().netId.Value, buildingInd, prodInd, 1, true);

                            }
                            else
                            {
                                MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.AI_NOFUEL);
                                if (Player.GetInstance().currentVehicle == this)
                                {
                                    UIFuelPopup.GetInstance().Show();
                                }
                                StopAI();
                            }
                        }
                        else
                        {
                            MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.AI_NOFUEL);
							if (Player.GetInstance().currentVehicle == this)
                            {
                                UIFuelPopup.GetInstance().Show();
                            }
                            StopAI();
                        }
                    }
                    else
                    {
						// Without AI, an empty tank only shows the fuel popup to the player whose
						// active vehicle this is.
						if (Player.GetInstance().GetActiveVehicle() == this)
                        {
                            UIFuelPopup.GetInstance().Show();
                        }
                    }
                }
                else
                {
                    // Threshold is a fifth of capacity rounded down: capacity 100 gives 20, so the
                    // notice fires on the tick that goes from 21 to 20, and not on later idle
                    // ticks where fuel stays at 20.
                    if (currentFuel == Mathf.FloorToInt(vehicleObject.fuel / 5f) && currentFuel < oldFuel)
                    {
                        MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.LOW_FUEL);
                    }
                }
                oldFuel = currentFuel;
            }
        }
    }

    /// <summary>
    /// Example: capacity 80 and fuel 20 give 100 / (80 / 20) = 25. Returns 0 for an empty tank or
    /// zero capacity, which also avoids dividing by zero.
    /// </summary>
    public int GetFuelPercent()
    {
        if (currentFuel > 0 && vehicleObject.fuel > 0)
        {
            return Mathf.RoundToInt(100f / ((float)vehicleObject.fuel / currentFuel));
        }

        return 0;

    }


    public void Update()
    {
        // Steps toolHeight by Time.deltaTime, so a full raise or lower takes about one second;
        // each animator receives the height before the step, then the value is clamped to 0 or 1
        // and animation ends.
        if (isAnimating)
        {
            switch (animationType)
            {
                case "Raise":
                    if (connectionAnimator.Count > 0)
                    {
                        for (int i = 0; i < connectionAnimator.Count; i++)
                        {
                            connectionAnimator[i].SetFloat("Height", toolHeight);
                        }
                        toolHeight += Time.deltaTime;
                        if (toolHeight > 1)
                        {
                            toolHeight = 1;
                            isAnimating = false;
                        }
                    }
                    break;
                case "Lower":
                    if (connectionAnimator.Count > 0)
                    {
                        for (int i = 0; i < connectionAnimator.Count; i++)
                        {
                            connectionAnimator[i].SetFloat("Height", toolHeight);
                        }
                        toolHeight -= Time.deltaTime;
                        if (toolHeight < 0)
                        {
                            toolHeight = 0;
                            isAnimating = false;
                        }
                    }
                    break;
            }
        }

		// Physics LOD runs every frame regardless of animation state when enabled.
		if (usePhysicsLod)
		{    
			CheckPhysicsLod ();
		}
    }

    /// <summary>
    /// Update performs the raise from the current toolHeight.
    /// </summary>
    public void RaiseTool()
    {

        animationType = "Raise";
        isAnimating = true;
    }

    /// <summary>
    /// Starts lowering if any connected child asks for a lower animation, or unconditionally for
    /// each child while disconnecting.
    /// </summary>
    public void LowerTool()
    {
        for (int i = 0; i < connectedChildren.Count; i++)
        {
            if (connectedChildren[i].needLowerAnimation || disconnecting)
            {
                animationType = "Lower";
                isAnimating = true;
            }
        }
    }

    /// <summary>
    /// Server relays the attach to all clients, so the attach logic itself runs in
    /// RpcAddConnectedChild.
    /// </summary>
    [Command]
    public void CmdAddConnectedChild(GameObject childObject)
    {
        CallRpcAddConnectedChild(childObject);
    }

    [ClientRpc]
    void RpcAddConnectedChild(GameObject childObject)
    {


        // Only FieldTools are accepted; one already connected, or one whose slot type is already
        // taken by another FieldTool, is ignored.
        FieldTool child = childObject.GetComponent<FieldTool>();
        if (child != null && !connectedChildren.Contains(child))
        {
            for (int i = 0; i < connectedChildren.Count; i++)
            {
                if (connectedChildren[i] is FieldTool)
                {
                    if ((connectedChildren[i] as FieldTool).slotType == child.slotType)
                    {
                        return;
                    }
                }
            }
            // A tool can attach only if this vehicle has a VehicleConnection for its slot type.
            VehicleConnection connection = GetConnection(child.slotType);
            if (connection)
            {
                topSpeedReduction = 0.75f;
                needUpdate = true;
                // Records the slot, connects the tool to the connection and lists it as a child;
                // the connection then points at the tool's connector.
                FarmEquipment.VehicleSlot sl = new VehicleSlot();
                sl.equipment = child;
                sl.slotType = child.slotType;
                slots.Add(sl);
                child.Connect(this, connection);
                connectedChildren.Add(child);
                connection.connectionPoint = child.connector;

                // A tool with its own EVP controller is driven through this vehicle's rigidbody.
                EVP.VehicleController childPhysicsVehicle = child.GetComponent<EVP.VehicleController>();
                if (childPhysicsVehicle != null)
                {
                    childPhysicsVehicle.OverridenRigidbody = mRigidbody;
                }

                // Tools on an AI vehicle are not raised on attach.
                if (!isAIController)
                {
                    RaiseTool();

                }

                // UI buttons, AI start button and camera change happen only on the client whose
                // player is in this vehicle.
                if (Player.GetInstance() != null && this == Player.GetInstance().currentVehicle)
                {
                    EventsManager.GetInstance().ConnectTool(child.vehicleObject, this);
                    EventsManager.GetInstance().ShowVehicleButton(this, EventsManager.VehicleAction.GoDown, Player.GetInstance().networkPlayer);
                    EventsManager.GetInstance().HideVehicleButton(EventsManager.VehicleAction.Raise, Player.GetInstance().networkPlayer);

                    if (isAIReady())
                    {
                        EventsManager.GetInstance().ShowVehicleButton(this, EventsManager.VehicleAction.StartAI, Player.GetInstance().networkPlayer);
                    }
                    Player.GetInstance().ChangeCameraWhenConnecting(this);

                }
                // Restores a saved anchor pose for the connection if one was stored.
                if (connection.savedDynamicAnchor != null)
                {
                    connection.dynamicAnchor.rotation = connection.savedDynamicAnchor.rotation;
                    connection.dynamicAnchor.position = connection.savedDynamicAnchor.position;

                }
                TutorialManager.GetInstance().TriggerTutorial("ConnectMachine");

            }
        }
    }

    /// <summary>
    /// Null tools are ignored; the attach goes through the server to all clients.
    /// </summary>
    public void ConnectTool(FieldTool tool)
    {
        if (tool != null)
        {
            CallCmdAddConnectedChild(tool.gameObject);
        }
    }

    /// <summary>
    /// Resends each connected child; children that are not FieldTools become null and are skipped,
    /// and clients that already list a child ignore it.
    /// </summary>
    public void ReconnectTools()
    {
        for (int i = 0; i < connectedChildren.Count; i++)
        {

            ConnectTool(connectedChildren[i] as FieldTool);

        }
    }

    /// <summary>
    /// Starts lowering, switches the camera, waits each frame until Update brings toolHeight to 0,
    /// then detaches everything.
    /// </summary>
    IEnumerator LowerAnimation()
    {

        LowerTool();
        Player.GetInstance().ChangeCameraWhenDisconnecting();
        while (toolHeight > 0)
        {
            yield return new WaitForEndOfFrame();
        }


        DeactivateTools();
    }

    /// <summary>
    /// Each child is treated as a FieldTool: deactivated, disconnected and remembered on its slot's
    /// connection as the last tool removed. Lists are cleared only after the loop, since changing
    /// connectedChildren during foreach would throw.
    /// </summary>
    public void DeactivateTools()
    {
        foreach (FarmEquipment eq in connectedChildren)
        {
            FieldTool tool = eq as FieldTool;
            tool.isActive = false;
            tool.Disconnect();
            VehicleConnection cc = GetConnection(tool.slotType);

            if (cc)
            {
                cc.lastDisconnectedFieldTool = tool;
            }
        }
        toolsActivated = false;
        connectedChildren.Clear();
        slots.Clear();
        topSpeedReduction = 1;
        EventsManager.GetInstance().DisconnectTool(null);
        disconnecting = false;
        connectionAnimator.Clear();

    }

    /// <summary>
    /// Disconnect path: this call, the server command, the client RPC, the lower animation, then
    /// DeactivateTools.
    /// </summary>
    public void DisconnectTool()
    {
        CallCmdDisconnectTool();
    }

    [Command]
    public void CmdDisconnectTool()
    {
        CallRpcDisconnectTool();
    }

    [ClientRpc]
    public void RpcDisconnectTool()
    {

        // Speed limit and tool state are reset at once; the tools stay listed until the lower
        // animation ends.
        topSpeedReduction = 1;
        toolsActivated = false;
        foreach (FarmEquipment eq in connectedChildren)
        {

            if (eq != null)
            {
                eq.Deactivate();
            }
        }

        disconnecting = true;
        StartCoroutine("LowerAnimation");
    }

    /// <summary>
    /// A tool can attach when the vehicle has enough power and either a shared connection type
    /// (when both list types) or, with no types listed, any tool except a non-PlantTrailer on the
    /// back slot of Harvester_4. An occupied slot always refuses.
    /// </summary>
    public bool CanAttach(FieldTool tool)
    {
        bool result = false;

        if (tool != null)
        {
            FarmCar vh = (FarmCar)vehicleObject;
            FarmTool tl = (FarmTool)tool.vehicleObject;
            if (vh != null && tl != null)
            {
                if (vh.power >= tl.powerNeeded)
                {
                    if (tool.vehicleObject.connectionTypes.Length > 0 && vehicleObject.connectionTypes.Length > 0)
                    {
                        foreach (FarmVehicleConnectionType toolConnectionType in tool.vehicleObject.connectionTypes)
                        {
                            foreach (FarmVehicleConnectionType vehicleConnectionType in vehicleObject.connectionTypes)
                            {
                                if (toolConnectionType == vehicleConnectionType)
                                {
                                    result = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        result = true;

                        if (vh.name == "Harvester_4" && tool.slotType == VehicleSlotType.BACK && tl.name != "PlantTrailer_1" && tl.name != "PlantTrailer_2")
                        {
                            result = false;
                        }
                    }

                    //check if there is already connected tool on the same slot
                    foreach (VehicleSlot vs in slots)
                    {
                        if (vs.slotType == tool.slotType)
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    // Too little power: the LOW_POWER notice is throttled by notificationInterval
                    // and only sent when the local player is the server player, though the
                    // timestamp is updated either way.
                    if (notificationTime <= Time.time - notificationInterval)
                    {
                        if (MgNetworkPlayer._serverPlayerInstance == Player.GetInstance().networkPlayer)
                        {
                            MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.LOW_POWER);
                        }
                        notificationTime = Time.time;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first connection with the matching slot type, or null if none.
    /// </summary>
    public VehicleConnection GetConnection(VehicleSlotType type)
    {
        foreach (VehicleConnection c in toolConnections)
        {
            if (c.slotType == type)
            {
                return c;
            }
        }

        return null;
    }

    void OnCollisionEnter(Collision col)
    {
    }

    //vehicle tool collider or field collider
    void OnTriggerEnter(Collider col)
    {

        // Tutorial triggers are matched by collider name, the other cases by tag.
        if (col.name == "FieldTutorialTrigger")
        {
            TutorialManager.GetInstance().TriggerTutorial("FieldEnter");
        }

        if (col.name == "SaleTutorialTrigger")
        {
            TutorialManager.GetInstance().TriggerTutorial("Buyer");
        }
        // Locked fields are ignored; an unlocked one becomes the AI target and marks the vehicle
        // as on a field.
        if (col.CompareTag("Field_AI"))
        {
            Field field = col.GetComponentInChildren<Field>();
            if (field != null && field.IsUnlocked)
            {
                activeField = field;
                onField = true;
                EventsManager.GetInstance().EnterField(this);
            }
        }

        // Field tools switch on only when aiControler is assigned.
        if (col.CompareTag("Field") && fieldTool != null)
        {
            if (aiControler)
            {
                fieldTool.Activate();
            }
        }
    }

    void OnTriggerExit(Collider col)
    {

        // Leaving clears onField but keeps activeField for a later StartAI.
        if (col.CompareTag("Field_AI"))
        {
            Field field = col.GetComponentInChildren<Field>();
            if (field != null && field.IsUnlocked)
            {
                onField = false;
                EventsManager.GetInstance().ExitField(this);
            }
        }

        if (col.CompareTag("Field") && fieldTool != null)
        {
            if (aiControler)
            {
                fieldTool.Deactivate();
            }
        }

        //tool area
        if (col.CompareTag("VehicleTool") && fieldTool == null)
        {
            // Leaving a tool area with no field tool forgets the pending tool and hides the Attach
            // button.
            fieldToolToConnect = null;
            if (Player.GetInstance() != null)
            {
                EventsManager.GetInstance().HideVehicleButton(EventsManager.VehicleAction.Attach, Player.GetInstance().networkPlayer);
            }
        }
    }

    /// <summary>
    /// True for the vehicle itself or any directly connected child.
    /// </summary>
    public bool HasEquipment(FarmEquipment equipment)
    {
        if (this == equipment)
        {
            return true;
        }

        foreach (FarmEquipment child in connectedChildren)
        {
            if (child == equipment)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Enables or disables the light GameObjects, unlike SetLightOn and SetLightOff, which switch
    /// lights already present.
    /// </summary>
    void LightsOn(bool on)
    {

        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].gameObject.SetActive(on);
        }

        if (additionalLights.Length > 0)
        {
            for (int i = 0; i < additionalLights.Length; i++)
            {
                additionalLights[i].gameObject.SetActive(on);
            }
        }

    }

    /// <summary>
    /// Server only: copies current fuel into the save record.
    /// </summary>
    [Server]
    public override void UpdateChildSaveData(FarmEquipment.VehicleData vd)
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void Vehicle::UpdateChildSaveData(FarmEquipment/VehicleData)' called on client");
            return;
        }
        vd.currentFuel = currentFuel;
    }

    /// <summary>
    /// Server only: loaded fuel is clamped to capacity, so a saved 150 with capacity 100 loads as
    /// 100, and the change is broadcast through the SyncVar.
    /// </summary>
    [Server]
    public override void SetChildSaveData(FarmEquipment.VehicleData vd)
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void Vehicle::SetChildSaveData(FarmEquipment/VehicleData)' called on client");
            return;
        }
        NetworkcurrentFuel = Mathf.Clamp(vd.currentFuel, 0, vehicleObject.fuel);
        EventsManager.GetInstance().VehicleFuelChanged();
    }

    /// <summary>
    /// Free tank space, not total size: capacity 100 with 30 fuel returns 70.
    /// </summary>
    public override int GetFuelCapacity()
    {
        return vehicleObject.fuel - currentFuel;
    }


    /// <summary>
    /// SetSyncVar with bit 2 marks fuel dirty so OnSerialize sends it.
    /// </summary>
    public int NetworkcurrentFuel
    {
        get
        {
            return currentFuel;
        }

        set
        {
            base.SetSyncVar<int>(value, ref currentFuel, 2u);
        }
    }


    /// <summary>
    /// SetSyncVar with bit 4 marks the AI flag dirty.
    /// </summary>
    public bool NetworkisAIController
    {
        get
        {
            return isAIController;
        }

        set
        {
            base.SetSyncVar<bool>(value, ref isAIController, 4u);

        }
    }

    /// <summary>
    /// Server-side handler for a received command; reads arguments in the order CallCmdSetFuel
    /// wrote them, and the uint back to int cast restores negative values unchanged.
    /// </summary>
    protected static void InvokeCmdCmdSetFuel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetFuel called on client.");
            return;
        }
        ((Vehicle)obj).CmdSetFuel((int)reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdStartAI(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdStartAI called on client.");
            return;
        }
        ((Vehicle)obj).CmdStartAI();
    }

    protected static void InvokeCmdCmdStopAI(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdStopAI called on client.");
            return;
        }
        ((Vehicle)obj).CmdStopAI();
    }

    protected static void InvokeCmdCmdSetVehicleCurrent(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetVehicleCurrent called on client.");
            return;
        }
        ((Vehicle)obj).CmdSetVehicleCurrent(reader.ReadBoolean());
    }

    protected static void InvokeCmdCmdAddConnectedChild(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAddConnectedChild called on client.");
            return;
        }
        ((Vehicle)obj).CmdAddConnectedChild(reader.ReadGameObject());
    }

    protected static void InvokeCmdCmdDisconnectTool(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDisconnectTool called on client.");
            return;
        }
        ((Vehicle)obj).CmdDisconnectTool();
    }

    /// <summary>
    /// On a host the command runs directly; a remote client writes a header, the command id, the
    /// netId and the argument, then sends it on channel 0.
    /// </summary>
    public void CallCmdSetFuel(int f)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetFuel called on server.");
            return;
        }

        if (isServer)
        {
            CmdSetFuel(f);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSetFuel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)f);
        SendCommandInternal(writer, 0, "CmdSetFuel");
    }

    /// <summary>
    /// Same pattern with no arguments.
    /// </summary>
    public void CallCmdStartAI()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdStartAI called on server.");
            return;
        }

        if (isServer)
        {
            CmdStartAI();
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdStartAI);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdStartAI");
    }

    public void CallCmdStopAI()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdStopAI called on server.");
            return;
        }

        if (isServer)
        {
            CmdStopAI();
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdStopAI);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdStopAI");
    }

    /// <summary>
    /// The bool argument follows the netId, as InvokeCmdCmdSetVehicleCurrent reads it.
    /// </summary>
    public void CallCmdSetVehicleCurrent(bool current)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetVehicleCurrent called on server.");
            return;
        }

        if (isServer)
        {
            CmdSetVehicleCurrent(current);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSetVehicleCurrent);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(current);
        SendCommandInternal(writer, 0, "CmdSetVehicleCurrent");
    }

    /// <summary>
    /// The child GameObject is written after the netId, matching ReadGameObject in the invoke
    /// handler.
    /// </summary>
    public void CallCmdAddConnectedChild(GameObject childObject)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAddConnectedChild called on server.");
            return;
        }

        if (isServer)
        {
            CmdAddConnectedChild(childObject);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdAddConnectedChild);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(childObject);
        SendCommandInternal(writer, 0, "CmdAddConnectedChild");
    }

    public void CallCmdDisconnectTool()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDisconnectTool called on server.");
            return;
        }

        if (isServer)
        {
            CmdDisconnectTool();
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDisconnectTool);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdDisconnectTool");
    }

    /// <summary>
    /// Client-side handlers for RPCs from the server; each refuses to run when no client is active.
    /// </summary>
    protected static void InvokeRpcRpcSendExitEnterEvents(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendExitEnterEvents called on server.");
            return;
        }
        ((Vehicle)obj).RpcSendExitEnterEvents(reader.ReadBoolean());
    }

    protected static void InvokeRpcRpcAddConnectedChild(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddConnectedChild called on server.");
            return;
        }
        ((Vehicle)obj).RpcAddConnectedChild(reader.ReadGameObject());
    }

    protected static void InvokeRpcRpcDisconnectTool(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDisconnectTool called on server.");
            return;
        }
        ((Vehicle)obj).RpcDisconnectTool();
    }

    /// <summary>
    /// Server only: writes the RPC id, netId and argument and sends them to clients.
    /// </summary>
    public void CallRpcSendExitEnterEvents(bool current)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendExitEnterEvents called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSendExitEnterEvents);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(current);
        SendRPCInternal(writer, 0, "RpcSendExitEnterEvents");
    }

    /// <summary>
    /// Sends the tool object so each client runs the same attach logic.
    /// </summary>
    public void CallRpcAddConnectedChild(GameObject childObject)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAddConnectedChild called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcAddConnectedChild);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(childObject);
        SendRPCInternal(writer, 0, "RpcAddConnectedChild");
    }

    /// <summary>
    /// No arguments besides the RPC id and netId.
    /// </summary>
    public void CallRpcDisconnectTool()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDisconnectTool called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDisconnectTool);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcDisconnectTool");
    }

    /// <summary>
    /// Registers every command and RPC id with its handler; ids must match between peers for
    /// messages to be dispatched.
    /// </summary>
    static Vehicle()
    {
        kCmdCmdSetFuel = -367238324;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Vehicle), kCmdCmdSetFuel, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetFuel));
        kCmdCmdStartAI = 45960734;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Vehicle), kCmdCmdStartAI, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdStartAI));
        kCmdCmdStopAI = 1110274838;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Vehicle), kCmdCmdStopAI, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdStopAI));
        kCmdCmdSetVehicleCurrent = -776643901;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Vehicle), kCmdCmdSetVehicleCurrent, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetVehicleCurrent));
        kCmdCmdAddConnectedChild = -99078232;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Vehicle), kCmdCmdAddConnectedChild, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdAddConnectedChild));
        kCmdCmdDisconnectTool = -660817984;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Vehicle), kCmdCmdDisconnectTool, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDisconnectTool));

        kRpcRpcSendExitEnterEvents = 1546890729;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Vehicle), kRpcRpcSendExitEnterEvents, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSendExitEnterEvents));
        kRpcRpcAddConnectedChild = 1294430866;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Vehicle), kRpcRpcAddConnectedChild, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcAddConnectedChild));
        kRpcRpcDisconnectTool = -2086900458;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Vehicle), kRpcRpcDisconnectTool, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDisconnectTool));
        NetworkCRC.RegisterBehaviour("Vehicle", 0);
    }

    // Use this if behaviour has a custom serializer
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result;
        // Base data goes first; OnDeserialize reads it first too.
        bool baseWritten = base.OnSerialize(writer, forceAll);
        // Initial state sends both values unconditionally, fuel first, then the AI flag.
        if (forceAll)
        {
            writer.WritePackedUInt32(unchecked((uint)currentFuel));
            writer.Write(this.isAIController);
            return true;

        }
        result = false;
        // The dirty mask is written once, before the first changed field, followed by that field's
        // value.
        if ((base.syncVarDirtyBits & 2u) != 0u)
        {
            if (!result)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                result = true;
            }
            writer.WritePackedUInt32(unchecked((uint)this.currentFuel));
        }
        if ((base.syncVarDirtyBits & 4u) != 0u)
        {
            if (!result)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                result = true;
            }
            writer.Write(this.isAIController);
        }
        // With nothing dirty the mask is still written, so the reader always finds one to read.
        if (!result)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        // Reports whether this class or the base wrote changed data.
        return result || baseWritten;
    }

    // Use this if behaviour has a custom deserializer
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
        if (initialState)
        {
            this.currentFuel = (int)reader.ReadPackedUInt32();
            this.isAIController = reader.ReadBoolean();
            return;
        }
        // Reads the mask, then only the fields it flags, in the same order OnSerialize wrote them.
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 2) != 0)
        {
            this.currentFuel = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 4) != 0)
        {
            this.isAIController = reader.ReadBoolean();
        }
    }
}
