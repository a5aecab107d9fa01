/*
 * Models an implement that attaches to a vehicle, runs its effect while active, and detaches
 * again. Connect chooses a static or dynamic anchor on the VehicleConnection. It then either binds
 * the tool's FixedJoint or ConfigurableJoint to that anchor's body or, without a joint, snaps the
 * tool to it and leaves LateUpdate to keep it there every frame. For dynamic jointed tools,
 * Connect raises and moves the collider objects onto the vehicle and stores their local poses,
 * which Disconnect restores. Init must run first, since it sizes those pose arrays, hides the
 * lowered colliders, and on the server spawns an optional header trailer.
 */
using UnityEngine;
using UnityEngine.Networking;

public class FieldTool : FarmEquipment
{
    /// <summary>
    /// Set by Connect and cleared by Disconnect. LateUpdate reads its anchors while the tool is
    /// connected.
    /// </summary>
    VehicleConnection vehicleConnection;

    public HeaderTrailer headerTrailerPrefab;
    /// <summary>
    /// Assigned on the server and on every client through InitHeaderTrailer.
    /// </summary>
    [HideInInspector] public HeaderTrailer mCurrentHeaderTrailer;

    public Transform connectionAnchor;
    public FarmEquipment.VehicleSlotType slotType;

    public Transform navigationPivot;

    public float addedCameraDistance = 1.0f;

    // for field tools that just connect to the vehicle anchors
    public Vehicle connectedVehicle;
    public GameObject toolColliders;
    /// <summary>
    /// setRotation copies the anchor's rotation before the joint binds. staticConnection uses the
    /// static anchor and skips lowering the vehicle. has2Axes selects staticAnchor2Axes. hasJoint
    /// false makes the tool follow the anchor by transform each frame instead.
    /// </summary>
    public bool setRotation = false;
    public bool staticConnection = false;
    public bool has2Axes = false;
    public bool fixedPositionOnPickup = false;
    public bool flipOnReset = false;
    public bool rotateOnSpawn = false;
    public bool hasJoint = true;

    public bool isConnected = false;
    public bool isSplit = false;
    /// <summary>
    /// Saved as the tool's position at the moment of connection. Disconnect uses its y value to put
    /// the tool back at that height.
    /// </summary>
    public Vector3 originToolPos;
    Vector3 originColliderPos;
    Quaternion originColliderRot;

    public float spawnRotation = 90;

    bool networkPositionUpdated = false;
    public Transform currentAnchor;

    public Collider[] collidersLowered;
    /// <summary>
    /// Local poses of collidersLowered saved by index in Connect and restored in Disconnect. Init
    /// sizes both arrays to match collidersLowered.
    /// </summary>
    [HideInInspector] public Vector3[] originCollidersLoweredPosition;
    [HideInInspector] public Quaternion[] originCollidersLoweredRotation;

    public bool isTrailer;
    /// <summary>
    /// The first collider in the hierarchy that has no ToolCollider component. It stays null if
    /// every collider has one.
    /// </summary>
    [HideInInspector] public Collider connector;

    public override void SetChildSaveData(VehicleData vd) {
    }

    public override void UpdateChildSaveData(VehicleData vd) {
    }

    public override void Init() {

        originCollidersLoweredPosition = new Vector3[collidersLowered.Length];
        originCollidersLoweredRotation = new Quaternion[collidersLowered.Length];

        // Lowered colliders start inactive, and only Activate turns them on.
        foreach (Collider col in collidersLowered) {
            col.gameObject.SetActive(false);
        }
        Collider[] cs = GetComponentsInChildren<Collider>();
        foreach (Collider c in cs) {
            ToolCollider tc = c.GetComponent<ToolCollider>();
            if (tc == null) {
                connector = c;
                break;
            }
        }

        if (headerTrailerPrefab)
            SpawnHeaderTrailer();
    }

    [Server]
    private void SpawnHeaderTrailer() {
        // The Server attribute is backed by this runtime check, so a client that calls this only
        // logs a warning.
        if (!NetworkServer.active) {
            Debug.LogWarning("[Server] function 'System.Void FieldTool::SpawnHeaderTrailer()' called on client");
            return;
        }
        GameObject trailerObject = Instantiate(headerTrailerPrefab.gameObject);
        // The spawn uses the asset id from the spawned object's own FieldTool, so the trailer
        // prefab must carry one.
        NetworkServer.Spawn(trailerObject, trailerObject.GetComponent<FieldTool>().vehicleObject.assetId);
        InitHeaderTrailer(trailerObject);
        // The server runs the setup locally, then the RPC repeats it on each client so every copy
        // holds the same reference.
        RpcInitHeaderTrailer(trailerObject);
    }

    [ClientRpc]
    public void RpcInitHeaderTrailer(GameObject trailerObject) {
        InitHeaderTrailer(trailerObject);
    }

    void InitHeaderTrailer(GameObject trailerObject) {
        mCurrentHeaderTrailer = trailerObject.GetComponent<HeaderTrailer>();

        // A trailer created while the tool is already attached to a vehicle starts hidden.
        if (connectedVehicle != null) {
            mCurrentHeaderTrailer.gameObject.SetActive(false);
        }
    }


    public override void Activate() {
        isActive = true;

        // Non-static tools lower through the vehicle, so connectedVehicle must be set here, unlike
        // in Deactivate, which checks for null.
        if (!staticConnection) {
            connectedVehicle.LowerTool();

            foreach (Collider col in collidersLowered) {
                col.gameObject.SetActive(true);
            }
            // Reapplies the vehicle's configured centerOfMass once the lowered colliders have
            // become active.
            connectedVehicle.GetComponent<Rigidbody>().centerOfMass = connectedVehicle.centerOfMass;
        }

        StartEffect(GetAction(FarmVehicleAction.FarmBuildingActions.ACTIVATE));
    }

    public override void Deactivate() {
        isActive = false;

        if (!staticConnection) {
            if (connectedVehicle != null) {
                connectedVehicle.RaiseTool();
            }

            foreach (Collider col in collidersLowered) {
                col.gameObject.SetActive(false);
            }
        }

        StopEffect(GetAction(FarmVehicleAction.FarmBuildingActions.ACTIVATE));

        // Listeners are notified only on deactivation, not in Activate.
        EventsManager.GetInstance().ToolStatusChanged(this);
    }

    public override void OnStartClient() {
        if (GameController.getInstance().muliplayerGame) {
            // In a multiplayer game only the server simulates this body, and client copies are
            // kinematic.
            if (!isServer) {
                GetComponent<Rigidbody>().isKinematic = true;
            }
        }
    }

    public void Connect(Vehicle vehicle, VehicleConnection vc) {

        if (vehicle == null || vc == null)
            return;
        
        // Before attaching, the header trailer unloads its header and is released from whatever
        // vehicle is pulling it.
        if (mCurrentHeaderTrailer != null) {
            mCurrentHeaderTrailer.UnloadHeader();
            var fe = mCurrentHeaderTrailer.GetComponent<FarmEquipment>();
            if (fe.connectedParent != null) {
                (fe.connectedParent as Vehicle).DisconnectTool();
            }
        }
        
        connectedParent = connectedVehicle = vehicle;
        vehicleConnection = vc;
        isConnected = true;
        originToolPos = transform.position;

        if (navigationPivot == null) {
            navigationPivot = transform;
        }

        if (fixedPositionOnPickup) {
            // Keeps the offset between the tool and its connection anchor. For example, a tool at
            // (0,0,-2) with its anchor at (0,0,-1) gives an offset of (0,0,-1), so with the
            // dynamic anchor at (5,1,3) the tool lands at (5,1,2).
            Vector3 disconnectBetweenColliderDistance = transform.position - connectionAnchor.transform.position;

            transform.position = (vehicleConnection.dynamicAnchor.position) + disconnectBetweenColliderDistance;
            transform.rotation = vehicleConnection.dynamicAnchor.rotation;
        }

        if (staticConnection) {
            Transform anchor = null;

            if (has2Axes) {
                anchor = currentAnchor = vc.staticAnchor2Axes;
            }
            else {
                anchor = currentAnchor = vc.staticAnchor;
            }

            if (hasJoint) {

                if (setRotation) {
                    transform.rotation = anchor.rotation;
                }

                if (GetComponent<FixedJoint>() != null) {
                    GetComponent<FixedJoint>().connectedBody = vc.GetComponent<Rigidbody>();
                    // A joint's connectedAnchor is in the connected body's local space, so the
                    // anchor point is converted into vc's local coordinates.
                    GetComponent<FixedJoint>().connectedAnchor = vc.transform.InverseTransformPoint(anchor.position);

                    GetComponent<FixedJoint>().connectedBody = null;
                    GetComponent<FixedJoint>().connectedBody = vc.GetComponent<Rigidbody>();
                }
                else if (GetComponent<ConfigurableJoint>() != null) {
                    GetComponent<ConfigurableJoint>().connectedBody = vc.GetComponent<Rigidbody>();
                    GetComponent<ConfigurableJoint>().connectedAnchor = vc.transform.InverseTransformPoint(anchor.position);

                    GetComponent<ConfigurableJoint>().connectedBody = null;
                    GetComponent<ConfigurableJoint>().connectedBody = vc.GetComponent<Rigidbody>();
                }
            }
            else {
                transform.rotation = anchor.rotation;
                transform.position = anchor.position;
            }
        }
        else {

            if (hasJoint) {

                if (setRotation) {
                    transform.rotation = vc.dynamicAnchor.transform.rotation;
                }

                if (GetComponent<FixedJoint>() != null) {
                    GetComponent<FixedJoint>().connectedBody = vc.dynamicAnchor.GetComponent<Rigidbody>();
                    // A point converted into its own local space is the zero vector, so the joint
                    // attaches at the dynamic anchor's origin.
                    GetComponent<FixedJoint>().connectedAnchor = vc.dynamicAnchor.transform.InverseTransformPoint(vc.dynamicAnchor.position);

                    GetComponent<FixedJoint>().connectedBody = null;
                    GetComponent<FixedJoint>().connectedBody = vc.dynamicAnchor.GetComponent<Rigidbody>();

                }
                else if (GetComponent<ConfigurableJoint>() != null) {
                    GetComponent<ConfigurableJoint>().connectedBody = vc.dynamicAnchor.GetComponent<Rigidbody>();
                    GetComponent<ConfigurableJoint>().connectedAnchor = vc.dynamicAnchor.transform.InverseTransformPoint(vc.dynamicAnchor.position);

                    GetComponent<ConfigurableJoint>().connectedBody = null;
                    GetComponent<ConfigurableJoint>().connectedBody = vc.dynamicAnchor.GetComponent<Rigidbody>();
                }
                if (toolColliders != null) {
                    // Each collider's original local pose is saved before it is raised 0.5 units
                    // and moved under the vehicle, so Disconnect can put it back.
                    originColliderPos = toolColliders.transform.localPosition;
                    Vector3 localTransform = toolColliders.transform.localPosition;
                    localTransform.y = localTransform.y + 0.5f;
                    toolColliders.transform.localPosition = localTransform;

                    originColliderRot = toolColliders.transform.localRotation;
                    toolColliders.transform.parent = vehicle.transform;

                    for (int i = 0; i < collidersLowered.Length; i++) {
                        Collider col = collidersLowered[i];
                        originCollidersLoweredPosition[i] = col.transform.localPosition;
                        localTransform = col.transform.localPosition;
                        localTransform.y = localTransform.y + 0.50f;
                        collidersLowered[i].transform.localPosition = localTransform;

                        originCollidersLoweredRotation[i] = col.transform.localRotation;
                        col.transform.parent = vehicle.transform;
                    }
                    // Reapplies the vehicle's configured centerOfMass after the tool's colliders
                    // have joined its hierarchy.
                    vehicle.GetComponent<Rigidbody>().centerOfMass = vehicle.centerOfMass;
                }
            }
            else {
                transform.rotation = vc.dynamicAnchor.rotation;
                transform.position = vc.dynamicAnchor.position;
            }

            currentAnchor = vc.dynamicAnchor;
        }

        if (hasJoint) {
            // Jointed tools must be non-kinematic for the joint to pull them. Jointless tools are
            // positioned in LateUpdate instead.
            GetComponent<Rigidbody>().isKinematic = false;
        }

        EventsManager.GetInstance().VehicleCapacityChanged(this);
    }

    public void Disconnect() {
        // Restores colliders only in the dynamic, jointed case, which is the only case where
        // Connect moved them.
        if (toolColliders != null && !staticConnection && hasJoint) {
            if (toolColliders.transform != null) {
                toolColliders.transform.parent = transform;
                toolColliders.transform.localPosition = originColliderPos;
                toolColliders.transform.localRotation = originColliderRot;

                for (int i = 0; i < collidersLowered.Length; i++) {
                    Collider col = collidersLowered[i];
                    col.transform.parent = transform;
                    col.transform.localPosition = originCollidersLoweredPosition[i];
                    col.transform.localRotation = originCollidersLoweredRotation[i];
                }
            }
        }
        connectedParent = null;
        connectedVehicle = null;
        vehicleConnection = null;
        isConnected = false;

        if (hasJoint) {
            if (GetComponent<FixedJoint>() != null) {
                GetComponent<FixedJoint>().connectedBody = null;
            }
            else {
                // Tools without a FixedJoint are handled as having a ConfigurableJoint.
                GetComponent<ConfigurableJoint>().connectedBody = null;
            }

            // The tool becomes kinematic so it stays where it was dropped.
            GetComponent<Rigidbody>().isKinematic = true;
        }

        // Zeroing the x and z components leaves only a rotation about the vertical axis, which
        // stands the tool upright. Its height then returns to the y recorded at connection.
        transform.rotation = new Quaternion(0, transform.rotation.y, 0, transform.rotation.w);
        transform.position = new Vector3(transform.position.x, originToolPos.y, transform.position.z);

        if (mCurrentHeaderTrailer != null) {
            // The header trailer reloads this tool as its header once the tool is free.
            mCurrentHeaderTrailer.LoadHeader(gameObject, true);
        }
    }

    void LateUpdate() {

        // Only jointless tools are moved here, and they are placed after physics and animation
        // each frame.
        if (isConnected) {
            if (hasJoint == false) {
                if (!staticConnection) {
                    // Applies the same anchor offset as fixedPositionOnPickup, every frame.
                    transform.position = vehicleConnection.dynamicAnchor.position + (transform.position - connectionAnchor.transform.position);
                    transform.rotation = vehicleConnection.dynamicAnchor.rotation;
                }

                if (staticConnection) {
                    float vehicleVelocity = 1.0f;

                    if (connectedVehicle.isAIController)
                        vehicleVelocity = 0.5f;
                    else
                        vehicleVelocity = connectedVehicle.GetComponent<Rigidbody>().velocity.magnitude;

                    // Static jointless tools copy the anchor's pose exactly, with no offset.
                    if (has2Axes) {
                        transform.position = vehicleConnection.staticAnchor2Axes.position;
                        transform.rotation = vehicleConnection.staticAnchor2Axes.rotation;
                    }
                    else {
                        transform.position = vehicleConnection.staticAnchor.position;
                        transform.rotation = vehicleConnection.staticAnchor.rotation;
                    }
                }
            }
        }

    }
}
