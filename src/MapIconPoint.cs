/*
 * A map marker for a building, dealer, field, vehicle or the player. Refresh shows the marker
 * objects that match its type and, for fields, its lock state. ShowPulse and HidePulse swap in the
 * active markers, or run a scaling coroutine for vehicles. Event subscriptions keep
 * playerTransform pointed at the player or the vehicle they drive, so LateUpdate can turn the
 * rotator to that heading and keep vehicle icons over their vehicle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MapIconPoint : MonoBehaviour
{
    public enum MapIconType
    {
        FARM_BUILDING, DEALER, PLAYER, VEHICLE, FIELD, GRAIN_DEALER,
    }

    public MapIconType type;

    public FarmBuilding farmBuilding;
    public FarmSellPoint sellPoint;
    public FarmEquipment vehicle;
    public Field field;
    public GameObject container;
    public string mapPointName;
    public string mapPointDescription;
    public string mapPointIconAtlasName;
    public string mapPointIconName;
    private bool scalling = false;
    public int priority = 0;

    public bool ignoreItem = false;

    private Transform playerTransform;
    private Transform vehicleTransform;
    private Transform gameObjectTransform;

    public GameObject markerActive;
    public GameObject markerActiveFieldToBuy;
    public GameObject markerInactive;
    public GameObject markerVehicle;
    public GameObject markerTool;
    public GameObject iconContainer;
    public GameObject markerInactiveFieldToBuy;
    public bool refreshOnStart = false;
    public RectTransform listItem;
    private float actualScale = 1f;
    /// <summary>
    /// Frame counter for Pulse, moving between 1 and 16; it decides whether the scale grows or
    /// shrinks.
    /// </summary>
    private int scaleTimer = 1;
    private bool animate = true;

    public Transform rotator;

    private void Awake()
    {
        if (refreshOnStart)
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        // Every marker is hidden first, so only the ones chosen below for the type end up visible;
        // a PLAYER icon leaves them all hidden.
        markerVehicle.SetActive(false);
        markerTool.SetActive(false);
        markerInactive.SetActive(false);
        markerActive.SetActive(false);
        iconContainer.SetActive(false);
        if (markerInactiveFieldToBuy != null)
        {
            markerInactiveFieldToBuy.SetActive(false);
        }
        if (markerActiveFieldToBuy != null)
        {
            markerActiveFieldToBuy.SetActive(false);
        }
        switch (type)
        {
            case MapIconType.FIELD:
                if (field.IsUnlocked)
                {
                    iconContainer.SetActive(true);
                    markerInactive.SetActive(true);
                }
                else
                {
                    // A locked field shows the buy marker instead of the normal inactive one.
                    markerInactiveFieldToBuy.SetActive(true);
                    iconContainer.SetActive(true);
                }
                break;
            case MapIconType.FARM_BUILDING:
            case MapIconType.DEALER:
            case MapIconType.GRAIN_DEALER:
                markerInactive.SetActive(true);
                iconContainer.SetActive(true);
                break;
            case MapIconType.VEHICLE:
                // Vehicle icons never show iconContainer. Equipment without a Vehicle component is
                // shown as a tool.
                if (vehicle.GetComponent<Vehicle>())
                {
                    markerVehicle.SetActive(true);
                }
                else
                {
                    markerTool.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    private void OnEnable()
    {
        // Each handler added here is removed in OnDisable, so disabled icons receive no events.
        EventsManager.OnEnterVehicleAction += OnEnterVehicleAction;
        EventsManager.OnExitVehicleAction += OnExitVehicleAction;
        EventsManager.OnVehicleChange += CheckTransform;
        EventsManager.OnFieldChangeAction += FieldChanged;
        GameController.OnGameStarted += CheckTransform;
        CheckTransform();
    }

    private void OnDisable()
    {
        EventsManager.OnEnterVehicleAction -= OnEnterVehicleAction;
        EventsManager.OnExitVehicleAction -= OnExitVehicleAction;
        EventsManager.OnVehicleChange -= CheckTransform;
        GameController.OnGameStarted -= CheckTransform;
        EventsManager.OnFieldChangeAction -= FieldChanged;
    }

    private void FieldChanged(FarmField field)
    {
        Refresh();
    }

    private void OnExitVehicleAction(Vehicle vehicle)
    {
        CheckTransform();
    }

    private void OnEnterVehicleAction(Vehicle vehicle)
    {
        CheckTransform();
    }

    private void CheckTransform()
    {
        if (Player.GetInstance() != null)
        {
            // While the player is in a vehicle, the vehicle's transform drives the map heading;
            // without a Player instance, the last value is kept.
            if (Player.GetInstance().inVehicle)
            {
                playerTransform = Player.GetInstance().activeVehicle.GetComponent<Transform>();
            }
            else
            {
                playerTransform = Player.GetInstance().GetComponent<Transform>();
            }
        }
    }

    /// <summary>
    /// Scale changes by 0.03 every end of frame. It grows while scaleTimer is 8 or less and shrinks
    /// above that, as the timer climbs to 16 and falls back to 1. From 1.0 the scale reaches 1.24,
    /// drops to 0.79 and returns to 1.0 over a 30-frame cycle.
    /// </summary>
    IEnumerator Pulse()
    {
        scalling = true;
        bool increasing = true;
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (scaleTimer <= 8)
            {
                actualScale += 0.03f;
            }
            else
            {
                actualScale -= 0.03f;
            }

            if (increasing)
            {
                scaleTimer++;
            }
            else
            {
                scaleTimer--;
            }

            if (scaleTimer >= 16)
            {
                increasing = false;
            }
            if (scaleTimer <= 1)
            {
                increasing = true;
            }

            container.GetComponent<Transform>().localScale = new Vector3(actualScale, actualScale, actualScale);
        }
    }

    public void ShowPulse()
    {
        if (type != MapIconType.VEHICLE)
        {
            // A set markerActiveFieldToBuy is what marks this icon as a field, so the highlight
            // follows the field's lock state.
            if (markerActiveFieldToBuy != null)
            {
                if (field.IsUnlocked)
                {
                    markerInactive.SetActive(false);
                    markerActive.SetActive(true);
                }
                else
                {
                    markerActiveFieldToBuy.SetActive(true);
                    markerInactiveFieldToBuy.SetActive(false);
                }
            }
            else
            {
                markerActive.SetActive(true);
                markerInactive.SetActive(false);
            }
        }
        else
        {
            // The scalling flag stops a second Pulse from starting while one is running.
            if (!scalling)
            {
                StartCoroutine("Pulse");
            }
        }
    }

    public void HidePulse()
    {
        if (type != MapIconType.VEHICLE)
        {
            if (markerActiveFieldToBuy != null)
            {
                if (field.IsUnlocked)
                {
                    markerInactive.SetActive(true);
                    markerActive.SetActive(false);
                }
                else
                {
                    markerActiveFieldToBuy.SetActive(false);
                    markerInactiveFieldToBuy.SetActive(true);
                }
            }
            else
            {
                markerActive.SetActive(false);
                markerInactive.SetActive(true);
            }
        }
        else
        {
            scalling = false;

            // The coroutine is started by name, which lets it be stopped by name here; scale and
            // timer then return to their start values.
            StopCoroutine("Pulse");

            scaleTimer = 1;
            actualScale = 1;
            container.GetComponent<Transform>().localScale = new Vector3(actualScale, actualScale, actualScale);
        }
    }

    public void SetAnimationState(bool state)
    {
        animate = state;
    }

    private void LateUpdate()
    {
        // With animation on, the rotator follows the player's yaw. If no player transform is known
        // yet, the method returns early and vehicle icons are not repositioned.
        if (animate)
        {
            if (playerTransform == null)
            {
                return;
            }
            rotator.eulerAngles = new Vector3(0, playerTransform.eulerAngles.y, 0);
        }
        else
        {
            rotator.eulerAngles = new Vector3(0, 0, 0);
        }

        if (type == MapIconType.VEHICLE)
        {
            if (vehicleTransform == null && vehicle != null)
            {
                vehicleTransform = vehicle.GetComponent<Transform>();
            }

            if (gameObjectTransform == null)
            {
                gameObjectTransform = this.gameObject.GetComponent<Transform>();
            }

            if (vehicleTransform != null)
            {
                // Vehicle icons follow the vehicle's x and z at a fixed height; both transforms
                // are looked up once and then cached.
                gameObjectTransform.position = new Vector3(vehicleTransform.position.x, 1705, vehicleTransform.position.z);
            }
        }
    }

    /// <summary>
    /// Hide and Show toggle only the container, and do nothing when it is unassigned.
    /// </summary>
    public void Hide()
    {
        if (container != null)
        {
            container.SetActive(false);
        }
    }

    public void Show()
    {
        if (container != null)
        {
            container.SetActive(true);
        }
    }
}
