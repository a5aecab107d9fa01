/*
 * Picks up bales that touch the loader's trigger, carries them along a chain of path points, and
 * hands them to the attached tool's cargo with a swinging arm. OnTriggerEnter turns a bale into a
 * BaleLoad entry in balesLoaded and deletes its saved record from the Fields bale list.
 * FixedUpdate then runs three passes in order: the arm swing, the balesCargo movement, and the
 * path movement for balesLoaded. When a bale finishes the path it raises balesReadyCount, and that
 * count is what starts the arm. loadedBalesCounter caps pickups at maxBalesCount and is recounted
 * from the active vehicle's cargo when a capacity event arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BaleLoader : MonoBehaviour
{
    /// <summary>
    /// Movement state for one bale. currentPosition indexes the path points, and time is both the
    /// seconds spent on the current segment and the 0..1 interpolation factor, so each segment
    /// takes about one second.
    /// </summary>
    public class BaleLoad{

        public int currentPosition = 0;
        public Bale bale;
        public float time;
        public Vector3 startPosition = Vector3.zero;
        public Quaternion startRotation = Quaternion.identity;
        /// <summary>
        /// isActive lets FixedUpdate advance the entry, isMoving marks a segment in progress,
        /// isLoading parks it at a loading point until the arm takes it, and isLoaded is set once
        /// it has been handed over.
        /// </summary>
        public bool isActive = true;
        public bool isMoving = false;
        public bool isLoading = false;
        public bool isLoaded = false;

    }

    public FieldTool fieldTool;
    public CargoBaleShow baleShow;

    public Transform arm;
    public float armRotation;
    public int armDirection = 1;

    public AnimationPath mover;
    public AnimationPath path;

    /// <summary>
    /// Counts bales that reached the end of the path in this cycle. Any value of 1 or more drives
    /// the arm, and it is reset to 0 when the arm swings back.
    /// </summary>
    public int balesReadyCount;
    public List<Bale> bales = new List<Bale>();
    public List<BaleLoad> balesLoaded = new List<BaleLoad>();
    public int maxBalesCount = 8;
    public List<BaleLoad> balesCargo = new List<BaleLoad>();
    /// <summary>
    /// Set once the arm first starts Move, so later arm cycles do not start it again from this
    /// branch.
    /// </summary>
    bool isRotation = false;
    float loaderHeight;

    public AnimationCurve curve;
    public int loadedBalesCounter = 0;

    void OnCollisionEnter(Collision col){
    }

    void OnTriggerEnter(Collider col){

        // Only one bale travels the path at a time, because any entry still in balesLoaded blocks
        // new pickups.
        if (balesLoaded.Count >= 1) {
            return;
        }

        if (loadedBalesCounter >= maxBalesCount) {
            return;
        }

        if (col.tag == "Bale") {

            Bale b = col.gameObject.GetComponent<Bale>();
            Transform bale = b.transform;

            // Physics is stripped before the duplicate check, so the bale stops falling and cannot
            // trigger again even when it is already listed.
            Destroy(bale.GetComponent<Rigidbody>());
            bale.GetComponent<Collider>().enabled = false;

            if (!bales.Contains(b)) {

                // This checks the angle that the bale is in. If its a certain angle it rotates the bale before it gets picked up
                if (Quaternion.Angle(bale.rotation, transform.rotation) > 120) {
                    // A 180 degree yaw brings a bale that faces mostly backwards around. For
                    // example, a bale 150 degrees off in yaw ends up 30 degrees off.
                    bale.Rotate(0, 180, 0);
                }
                // Parenting the bale makes it ride along with the loader while it is on the path.
                bale.SetParent(gameObject.transform);
                bales.Add(b);
                BaleLoad loadCargo = new BaleLoad();

                loadCargo.bale = b;
                loadCargo.currentPosition = 0;
                balesLoaded.Add(loadCargo);

                loadedBalesCounter++;

                // Iterate through all the bales and check to see if it matches this bale, if it does, remove it
                List<Bale.BaleData> baleDataList = Fields.GetInstance().bales;
                // Records are matched by exact float equality on position and rotation. The loop
                // does not break, so the last match wins, and at most one record is removed.
                int indexToRemove = -1;
                for (int index= 0; index < baleDataList.Count; ++index) {
                    Bale.BaleData baleData = baleDataList[index];

                    if (baleData.position_x == b.data.position_x && baleData.position_y == b.data.position_y &&
                        baleData.position_z == b.data.position_z && baleData.rotation_w == b.data.rotation_w &&
                        baleData.rotation_x == b.data.rotation_x && baleData.rotation_y == b.data.rotation_y &&
                        baleData.rotation_z == b.data.rotation_z) {
                        indexToRemove = index;
                    }

                }
                if (indexToRemove > -1) {
                    Fields.GetInstance().bales.RemoveAt(indexToRemove);
                }
            }

        }
    }


    void FixedUpdate(){

        // This is the robotic arm balehandler work. When the bales reach a certain spot, 
        // the arm will swing over and grab the bales and rotate to give them to the other implement
        if (balesReadyCount >= 1) {

            if (!isRotation) {
                isRotation = true;
                StartCoroutine(Move());
            }

            // The arm turns 45 degrees per second about its local z axis, and armDirection gives
            // the sign.
            arm.transform.Rotate(new Vector3(0,0, Time.deltaTime * 45f * armDirection));
            // localEulerAngles.z always falls in 0..360, so swinging back past 0 shows up as a
            // value near 360. That is why the reset check below also accepts values above 300.
            armRotation = arm.transform.localEulerAngles.z;

            // Past 90 degrees the arm reverses. Every frame spent above 90 delivers the entries
            // that are waiting, and each is delivered once because isLoading is cleared.
            if (armRotation > 90) {
                armDirection = -1;

                List<BaleLoad> balesRemoved = new List<BaleLoad>();

                foreach (BaleLoad balLoaded in balesLoaded) {

                    // Add bales to the implement, remove them from the list
                    if (balLoaded.isLoading) {

                        balLoaded.isLoading = false;
                        baleShow.AddBale(balLoaded.bale.farmProduct);
                        fieldTool.AddCargo(balLoaded.bale.farmProduct, 1);

                        // Sums the cargo amounts on the player's active vehicle. The sum stays 0
                        // when there is no player or no vehicle.
                        int numBales = 0;

                        // When adding to the vehicle, we need to see if the bale counter is less than the amount on the vehicle already
                        if (Player.GetInstance() != null && Player.GetInstance().GetActiveVehicle() != null) {
                            var cargoList = Player.GetInstance().GetActiveVehicle().GetCargoAll();
                            foreach (CargoProduct cp in cargoList) {
                                numBales += cp.amount;
                            }
                        }

                        // This can only raise the counter toward the vehicle's real load, never
                        // lower it.
                        if (numBales > loadedBalesCounter) {
                            loadedBalesCounter = numBales;
                        }

                        balLoaded.isLoaded = true;
                        balLoaded.currentPosition = 0;

                        balLoaded.time = 0.0f;

                        balLoaded.bale.transform.parent = gameObject.transform;
                        balLoaded.startPosition = balLoaded.bale.transform.localPosition;

                        // The bale stays parented to the loader but is hidden, and it is dropped
                        // from balesLoaded below.
                        balLoaded.bale.GetComponent<Renderer>().enabled = false;
                        balesRemoved.Add(balLoaded);
                    }
                }

                // Removal runs after the loop because changing a List inside its own foreach
                // throws.
                foreach (BaleLoad balLoaded in balesRemoved) {
                    if (balesLoaded.Contains(balLoaded)) {
                        balesLoaded.Remove(balLoaded);
                    }
                }
            }

            // if the arm is done moving, change the direction of the move and reset the count
            if (armRotation < 0 || armRotation > 300) {
                balesReadyCount = 0;
                armDirection = 1;
                arm.transform.localRotation = Quaternion.identity;

                // Entries still on the path are made active again so they continue moving after
                // the arm has reset.
                foreach (BaleLoad balId in balesLoaded) {
                    balId.isActive = true;
                }
            }
        }

        // This is used to move the transport the bale down too
        foreach (BaleLoad balId in balesCargo) {
            if (balId.bale != null) {
                if (balId.isActive) {

                    // After one second an entry stops and saves its pose. A later Move call makes
                    // it active again and moves it to the next index.
                    if (balId.time >= 1.0f) {

                        balId.isActive = false;
                        balId.time = 0.0f;
                        balId.startPosition = balId.bale.transform.localPosition;

                        continue;
                    }

                    float heightDif = balId.bale.transform.InverseTransformPoint(path.GetPoint(balId.currentPosition).transform.position).y; 
                    Vector3 dir = balId.bale.transform.InverseTransformPoint(path.GetPoint(balId.currentPosition).transform.position).normalized; 
                    // The rotation comes from the mover point at the same index. The position then
                    // rises along the bale's own up axis at a quarter unit per second.
                    balId.bale.transform.rotation = mover.GetPoint(balId.currentPosition).transform.rotation;
                    balId.bale.transform.position += balId.bale.transform.up * Time.deltaTime / 4.0f;
                    balId.time += Time.deltaTime;
                }

            }

        }

        // This is used for moving the bales on the baler instance. When they reach the right spot, they will get grabbed and moved
        // to the loader from here.
        foreach (BaleLoad balId in balesLoaded) {

            // Bales waiting for the arm are snapped to their point each step, so they stay on it
            // as the loader moves.
            if (balId.isLoading) {
                Vector3 dest = path.GetPoint(balId.currentPosition).transform.position;
                balId.bale.transform.position = dest;
                balId.bale.transform.rotation = path.GetPoint(balId.currentPosition).transform.rotation;
            }

            // If this bale is movable
            if (balId.isActive) {

                AnimationPoint p;

                // If the time its been moving divided by another time is larger than specified, move on
                if (balId.time >= 1.0f) {

                    balId.isMoving = false;

                    // A finished segment with no next point ends the bale's travel. HasNextPoint
                    // also receives balesReadyCount, so how far the path goes depends on how many
                    // bales are already waiting.
                    if (!path.HasNextPoint(balId.currentPosition + 1, balesReadyCount)) {

                        var lastPoint = path.GetPoint(balId.currentPosition);

                        // Only a loading point puts the bale into isLoading for the arm. Any other
                        // end point simply stops it, though both cases count as ready.
                        if (lastPoint.isLoadingPoint) {

                            balesReadyCount++;
                            balId.isActive = false;
                            balId.isLoading = true;

                            // Move is started by name here when cargo entries exist and at least
                            // two bales are ready, separately from the arm's own start.
                            if (balesCargo.Count > 0 && balesReadyCount >= 2) {
                                StartCoroutine("Move");
                            }

                            continue;
                        }

                        balesReadyCount++;
                        balId.isActive = false;

                        continue;
                    }
                    balId.currentPosition++;
                }
                p = path.GetPoint(balId.currentPosition);

                // The first segment starts from wherever the bale was picked up. Later segments
                // start from the previous path point.
                if (balId.currentPosition == 0) {
                    balId.startPosition = balId.bale.transform.position;
                    balId.startRotation = balId.bale.transform.rotation;

                    // If there is no point after index 0, the bale stops at once without ever
                    // moving.
                    if (!path.HasNextPoint(balId.currentPosition + 1, balesReadyCount)) {
                        balId.isActive = false;
                    }
                }
                else {
                    balId.startPosition = path.GetPoint(balId.currentPosition - 1).transform.position;
                    balId.startRotation = path.GetPoint(balId.currentPosition - 1).transform.rotation;
                }
                if (!balId.isMoving) {
                    balId.isMoving = true;
                    balId.time = 0.0f;
                }
                if (balId.isActive) {
                    balId.time += Time.deltaTime;

                    // The target is the point between start and destination at factor time, and
                    // MoveTowards moves the bale at most fixedDeltaTime units per step. For
                    // example, at time 0.5 the target is the midpoint, and with a step of 0.02 the
                    // bale covers at most 0.02 units toward it.
                    balId.bale.transform.position = Vector3.MoveTowards(balId.bale.transform.position, Vector3.Lerp(balId.startPosition, p.transform.position, balId.time), Time.fixedDeltaTime);
                    // The rotation is not capped the way the position is, so it follows time
                    // directly.
                    balId.bale.transform.rotation = Quaternion.Slerp(balId.startRotation, p.transform.rotation, balId.time);
                }
            }
        }
    }

    /// <summary>
    /// After a one second delay, reactivates every balesCargo entry and advances each by one path
    /// index.
    /// </summary>
    IEnumerator Move() {
        yield return new WaitForSeconds(1.0f);

        foreach (BaleLoad balId in balesCargo) {
            loaderHeight = 0.0f;

            balId.isActive = true;
            balId.currentPosition++;
        }
        isRotation = true;

    }

    /// <summary>
    /// The subscription is paired with the removal in OnDisable, so a disabled loader gets no
    /// capacity events.
    /// </summary>
    private void OnEnable() {
        EventsManager.OnVehicleCapacityChange += VehicleCapacityChanged;
    }

    private void OnDisable() {
        EventsManager.OnVehicleCapacityChange -= VehicleCapacityChanged;

    }
    /// <summary>
    /// Rebuilds the counter from zero as the total cargo amount on the active vehicle, not on the
    /// vehicle passed in. With no active vehicle the counter stays 0.
    /// </summary>
    private void VehicleCapacityChanged(FarmEquipment vehicle) {
        loadedBalesCounter = 0;
        if (Player.GetInstance().GetActiveVehicle() != null) {
            var cargoList = Player.GetInstance().GetActiveVehicle().GetCargoAll();
            foreach (CargoProduct cp in cargoList) {
                loadedBalesCounter += cp.amount;
            }
        }
    }
}
