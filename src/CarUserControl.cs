/*
 * On the owning client, each frame reads the Horizontal and Vertical axes and sends them as the
 * CmdSetInput command, which sets the server's EVP.VehicleController inputs. StartAIControl hands
 * the vehicle to its WaypointProgressTracker and AI controller on a lane route built from a
 * field's bounds and disables the VehicleController; StopAIControl reverses that. isCurrent is a
 * SyncVar kept in step by NetworkisCurrent, OnSerialize and OnDeserialize through dirty bit 1, and
 * the command is registered in the static constructor and sent by CallCmdSetInput.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;

// Drives a vehicle's EVP.VehicleController from the player's axes, or hands it to the AI route over a field.
public class CarUserControl : NetworkBehaviour {

	// Someone is sitting in this vehicle.
	[SyncVar]
	public bool isCurrent = false;

	[HideInInspector]
	public float mArrowSteer;

	// The assistant shown in the seat while the AI drives.
	public GameObject assistantModel;

	private bool mIsAiControlled = false;
	private bool mPlayerInFPS = false;
	/// <summary>
	/// The field whose aiControllers list holds this vehicle while the AI drives; StopAIControl
	/// removes it from there.
	/// </summary>
	private Field mAiField;

	private static int kCmdCmdSetInput;

	void Start() {
		if (!mIsAiControlled) {
			EnableAI(false);
		}
	}

	void Update() {
		Vehicle vehicle = GetComponent<Vehicle>();
		if (mIsAiControlled && vehicle.aiControler != null) {
			// The assistant's pedal shows on the controller, so the engine burns fuel while it drives.
			GetComponent<EVP.VehicleController>().throttleInput = vehicle.aiControler.speed;
			return;
		}
		// Only the seated player's client with authority sends input, and only while the vehicle
		// is active and the AI is off.
		if (!isCurrent || !hasAuthority || mIsAiControlled || vehicle == null || !vehicle.isActive) {
			return;
		}
		float steer = CrossPlatformInputManager.GetAxis("Horizontal");
		mArrowSteer = steer;
		// Brake and handbrake are always sent as 0; throttle comes from the Vertical axis.
		CallCmdSetInput(steer, 0f, 0f, CrossPlatformInputManager.GetAxis("Vertical"));
	}

	[Command]
	public void CmdSetInput(float steer, float brake, float handbrake, float throttle) {
		EVP.VehicleController controller = GetComponent<EVP.VehicleController>();
		if (controller == null) {
			return;
		}
		controller.steerInput = steer;
		controller.brakeInput = brake;
		controller.handbrakeInput = handbrake;
		controller.throttleInput = throttle;
	}

	void EnableAI(bool on) {
		Vehicle vehicle = GetComponent<Vehicle>();
		if (vehicle == null) {
			return;
		}
		if (vehicle.aiTracker != null) {
			vehicle.aiTracker.enabled = on;
		}
		if (vehicle.aiControler != null) {
			vehicle.aiControler.enabled = on;
		}
		// The assistant moves the vehicle itself; its pedal is released when it starts or stops.
		EVP.VehicleController controller = GetComponent<EVP.VehicleController>();
		controller.enabled = !on;
		controller.throttleInput = 0f;
	}

	public void StartAIControl(Field field) {
		Vehicle vehicle = GetComponent<Vehicle>();
		WaypointProgressTracker tracker = vehicle.aiTracker;
		if (field == null || tracker == null || vehicle.aiControler == null) {
			return;
		}
		if (tracker.control == null) {
			tracker.control = vehicle.aiControler;
		}
		// BuildRoute appends its points to points2 after Init; a range below 1 still gives lanes
		// one unit wide.
		tracker.Init(vehicle.getAIRange(), vehicle);
		BuildRoute(field, tracker.points2, Mathf.Max(1, vehicle.getAIRange()));
		// The tracker heads first for the route's first point.
		tracker.target.position = tracker.points2[0];

		if (field.aiControllers == null) {
			field.aiControllers = new List<CarUserControl>();
		}
		// Registers only once, so a repeated start does not list the vehicle twice.
		if (!field.aiControllers.Contains(this)) {
			field.aiControllers.Add(this);
		}
		mAiField = field;
		mIsAiControlled = true;
		EnableAI(true);
		vehicle.aiControler.StartAI();
		EventsManager.GetInstance().EnableAi();
		EventsManager.GetInstance().SetAi(true);
	}

	// Back-and-forth lanes one tool width apart over the field's collider, parallel to the side
	// the field's aiDirection names, starting at the corner nearest the vehicle.
	void BuildRoute(Field field, List<Vector3> points, float width) {
		Bounds b = field.GetComponent<Collider>().bounds;
		// Lanes run along x when x is the longer side and the field asks for the longer side, or x
		// is the shorter side and it asks for the other; e.g. a 40 by 20 field with longerSide
		// gives alongX true.
		bool alongX = (b.size.x >= b.size.z) == (field.aiDirection == Field.AiDirection.longerSide);
		Vector3 p = transform.position;
		float a0 = alongX ? b.min.x : b.min.z;
		float a1 = alongX ? b.max.x : b.max.z;
		float c0 = alongX ? b.min.z : b.min.x;
		float c1 = alongX ? b.max.z : b.max.x;
		float pa = alongX ? p.x : p.z;
		float pc = alongX ? p.z : p.x;
		// Swaps start and end so the route begins at the corner nearest the vehicle.
		if (Mathf.Abs(pa - a1) < Mathf.Abs(pa - a0)) {
			float t = a0; a0 = a1; a1 = t;
		}
		if (Mathf.Abs(pc - c1) < Mathf.Abs(pc - c0)) {
			float t = c0; c0 = c1; c1 = t;
		}
		// Example: bounds x 0..40, z 0..20, vehicle at (38, 2), width 6: lanes start at x 40,
		// lanes = floor(20 / 6) = 3 with step +6, centred at z 3, 9 and 15, driven 40→0, 0→40,
		// 40→0, six points in all, and the strip from z 18 to 20 gets no lane. A field narrower
		// than one width still gets one lane, half a width from the start edge.
		int lanes = Mathf.Max(1, Mathf.FloorToInt(Mathf.Abs(c1 - c0) / width));
		float step = Mathf.Sign(c1 - c0) * width;
		for (int i = 0; i < lanes; i++) {
			float c = c0 + step * (i + 0.5f);
			float from = i % 2 == 0 ? a0 : a1;
			float to = i % 2 == 0 ? a1 : a0;
			// Every point keeps the vehicle's current height.
			points.Add(alongX ? new Vector3(from, p.y, c) : new Vector3(c, p.y, from));
			points.Add(alongX ? new Vector3(to, p.y, c) : new Vector3(c, p.y, to));
		}
	}

	public void StopAIControl() {
		// Cleared first so Update stops feeding the AI speed to the controller.
		mIsAiControlled = false;
		if (mAiField != null && mAiField.aiControllers != null) {
			mAiField.aiControllers.Remove(this);
		}
		mAiField = null;
		Vehicle vehicle = GetComponent<Vehicle>();
		if (vehicle.aiControler != null) {
			vehicle.aiControler.StopAI();
		}
		EnableAI(false);
		EventsManager.GetInstance().DisableAi();
		EventsManager.GetInstance().SetAi(false);
	}

	public bool GetIsAiControlled() {
		return mIsAiControlled;
	}

	public void SetPlayerInFPS(bool inFPS) {
		mPlayerInFPS = inFPS;
	}

	// In first-person view inside the cab the assistant would fill the camera, so it is shown
	// there only once the player has left.
	public void SetAssistantModelVisibility(bool visible, bool playerLeft) {
		if (assistantModel != null) {
			assistantModel.SetActive(visible && (playerLeft || !mPlayerInFPS));
		}
	}

	// -1 (left) .. 1 (right).
	public float GetSteeringValue() {
		Vehicle vehicle = GetComponent<Vehicle>();
		if (mIsAiControlled && vehicle.aiControler != null) {
			// The AI's rotate is divided by 20 and clamped, e.g. 10 gives 0.5 and 30 gives 1.
			return Mathf.Clamp(vehicle.aiControler.rotate / 20f, -1f, 1f);
		}
		EVP.VehicleController controller = GetComponent<EVP.VehicleController>();
		return controller != null ? controller.steerInput : 0f;
	}

	public bool NetworkisCurrent {
		get {
			return isCurrent;
		}
		set {
			// Marks dirty bit 1 so OnSerialize sends the new value.
			base.SetSyncVar<bool>(value, ref isCurrent, 1u);
		}
	}

	protected static void InvokeCmdCmdSetInput(NetworkBehaviour obj, NetworkReader reader) {
		// Commands run only on the server; the four floats are read in the order CallCmdSetInput
		// writes them.
		if (!NetworkServer.active) {
			Debug.LogError("Command CmdSetInput called on client.");
			return;
		}
		((CarUserControl) obj).CmdSetInput(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
	}

	public void CallCmdSetInput(float steer, float brake, float handbrake, float throttle) {
		if (!NetworkClient.active) {
			Debug.LogError("Command function CmdSetInput called on server.");
			return;
		}
		// A host runs the command directly instead of sending it over the network.
		if (isServer) {
			CmdSetInput(steer, brake, handbrake, throttle);
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short) 0);
		writer.Write((short) 5);
		writer.WritePackedUInt32((uint) kCmdCmdSetInput);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		writer.Write(steer);
		writer.Write(brake);
		writer.Write(handbrake);
		writer.Write(throttle);
		// steer, brake, handbrake and throttle must stay in the order InvokeCmdCmdSetInput reads
		// them.
		SendCommandInternal(writer, 0, "CmdSetInput");
	}

	static CarUserControl() {
		kCmdCmdSetInput = 1207382943;
		// Links the command id written by CallCmdSetInput to InvokeCmdCmdSetInput on the receiving
		// side.
		NetworkBehaviour.RegisterCommandDelegate(typeof(CarUserControl), kCmdCmdSetInput, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetInput));
		NetworkCRC.RegisterBehaviour("CarUserControl", 0);
	}

	public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
		// A full send, such as a new client's initial state, writes only the value, with no dirty
		// mask.
		if (forceAll) {
			writer.Write(isCurrent);
			return true;
		}
		writer.WritePackedUInt32(base.syncVarDirtyBits);
		// Otherwise the dirty mask comes first; the value follows only when bit 1 is set, and the
		// return tells whether anything beyond the mask was written.
		if ((base.syncVarDirtyBits & 1u) != 0u) {
			writer.Write(isCurrent);
			return true;
		}
		return false;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState) {
		// Mirrors OnSerialize: an initial state has no mask, while an update reads the mask and
		// then the value only if bit 1 is set.
		if (initialState || (reader.ReadPackedUInt32() & 1u) != 0u) {
			isCurrent = reader.ReadBoolean();
		}
	}
}
