/*
 * Attaches a FieldTool to the owning Vehicle when the tool's "VehicleTool" trigger enters this
 * connection point. Normally the slot types must match, the vehicle must accept the tool, and the
 * two forward axes must be within 25 degrees. If only the angle fails, the player gets a throttled
 * warning. For 0.5 s after VehiclesManager.OnGameStarted, such as after a save is loaded, the
 * angle check gives way to a distance limit of 2 units. A tool that was just disconnected is
 * recorded in lastDisconnectedFieldTool so it does not snap straight back. That record is cleared
 * by the next trigger contact, or in FixedUpdate once the tool's anchor is more than 1 unit away.
 */
using UnityEngine;
using System.Collections;
using static FarmEquipment;

public class VehicleConnection : MonoBehaviour
{
    [HideInInspector]
    public Collider connectionPoint;
    public Transform dynamicAnchor;
    public Transform staticAnchor;
    public Transform staticAnchor2Axes;
    public VehicleSlotType slotType;
    

    /// <summary>
    /// Private and set only here, so the attach checks below always see true.
    /// </summary>
    private bool isActive =  true;
    /// <summary>
    /// Tool that must not reattach here yet; it is cleared by its next trigger contact or once its
    /// currentAnchor is more than 1 unit from connectionPoint.
    /// </summary>
    public FieldTool lastDisconnectedFieldTool;

    public Animator anim;
    public Transform savedDynamicAnchor;
    public Vehicle vehicle;
    public EVP.VehicleController vc;
    //ограничитель что бы сообщение не спамилось
    public float notificationInterval = 5;
    /// <summary>
    /// Time.time of the last wrong-angle warning; starting at 0 means the first warning can fire
    /// only once Time.time reaches notificationInterval, 5 s by default.
    /// </summary>
    [HideInInspector]
    public float notificationTime = 0f;
    private void OnEnable()
    {
        VehiclesManager.OnGameStarted += GameStarted;
    }

    private void OnDisable()
    {
        VehiclesManager.OnGameStarted -= GameStarted;    
    }
    private bool isSaveGameStart = false;
    /// <summary>
    /// Opens the post-load window in which OnTriggerEnter attaches by distance instead of by angle.
    /// </summary>
    private void GameStarted()
    {
        isSaveGameStart = true;
        StartCoroutine("SaveGameDisbaler");
    }
    private System.Collections.IEnumerator SaveGameDisbaler()
    {
        // The window lasts 0.5 s unless a trigger contact in OnTriggerEnter closes it sooner.
        yield return new WaitForSeconds(0.5f);      
        isSaveGameStart = false;
        StopCoroutine("SaveGameDisabler");
    }
    void Awake()
    {
        // The Vehicle is taken from the parent, or else from the grandparent, so this component
        // must sit one or two levels below the Vehicle.
        if (vehicle == null)
        {
            if (gameObject.transform.parent.GetComponent<Vehicle>() != null)
            {
                vehicle = gameObject.transform.parent.GetComponent<Vehicle>();
            }
            else
            {
                vehicle = gameObject.transform.parent.parent.GetComponent<Vehicle>();
            }
        }
        vc = vehicle.transform.GetComponent<EVP.VehicleController>();
    }
    

    private bool IsCorrectAngle(Transform from, Transform to)
    {
        // Dot product of the two normalized forward axes; its absolute value is compared with cos
        // 25° ≈ 0.906, so both aligned and reversed tools pass: 10° gives 0.985 (true), 170° gives
        // |−0.985| (true), 30° gives 0.866 (false).
        float d = Vector3.Dot(transform.InverseTransformDirection(from.forward).normalized, transform.InverseTransformDirection(to.forward).normalized);
        //angle 25
        if (Mathf.Abs(d) > Mathf.Cos(25f* Mathf.Deg2Rad))
        {
            return true;
        }
        return false;
    }
    private void OnTriggerEnter(Collider col)
    {
        // Only tool triggers without a ToolCollider count, and the FieldTool is expected on the
        // collider's parent.
        if (col.CompareTag("VehicleTool") && col.GetComponent<ToolCollider>() == null)
        {
            FieldTool fieldTool = col.transform.parent.GetComponent<FieldTool>();

            // The tool just disconnected here is skipped; the else branch clears it so its next
            // contact can attach.
            if (lastDisconnectedFieldTool == null || lastDisconnectedFieldTool != fieldTool)
            {
                if (!isSaveGameStart)
                {
                    if (IsCorrectAngle(fieldTool.transform, vehicle.transform))
                    {
                        if (fieldTool.slotType == this.slotType && isActive && vehicle.CanAttach(fieldTool))
                        {
                            if (anim != null)
                            {
                                // The connection animator is queued on the vehicle before
                                // ConnectTool runs.
                                vehicle.connectionAnimator.Add(anim);
                            }
                            vehicle.ConnectTool(fieldTool);
                        }
                    }
                    else
                    {
                        if (Player.GetInstance() != null)
                        {
                            // Throttle: with interval 5 and the last warning at t=12, the next
                            // warning is possible only from t=17.
                            if (notificationTime <= Time.time - notificationInterval)
                            {
                                if(!fieldTool.isConnected)
                                {
                                    // Warnings are sent only for loose tools and only when this
                                    // vehicle is the player's active one.
                                    if (vehicle == Player.GetInstance().activeVehicle)
                                    {
                                        MGNotifications.GetInstance().SendNotification(MGNotifications.NotificationTypes.WRONG_ANGLE);
                                        notificationTime = Time.time;
                                    }
                                }                            
                            }
                        }
                    }
                }else
                {
                    // Post-load path: there is no angle check, but the tool must be under 2 units
                    // from this connection point.
                    float distance = (this.transform.position - col.transform.position).magnitude;
                    if (fieldTool.slotType == this.slotType && isActive && distance < 2 && vehicle.CanAttach(fieldTool))
                    {
                        if (anim != null)
                        {
                            vehicle.connectionAnimator.Add(anim);
                        }
                        vehicle.ConnectTool(fieldTool);
                        
                    }
                    // The window closes after the first tool contact in this path, whether or not
                    // the tool was attached.
                    isSaveGameStart = false;
                }  
            }else
            {
                lastDisconnectedFieldTool = null;
            }
        }
        
    }
    private void FixedUpdate()
    { 
        if (!lastDisconnectedFieldTool) return;      
        // Once the disconnected tool's anchor is more than 1 unit from connectionPoint, it may
        // attach again.
        float distance = (connectionPoint.transform.position - lastDisconnectedFieldTool.currentAnchor.position).magnitude;
        if (distance > 1)
        {
            lastDisconnectedFieldTool = null;            
        }
    }
}
