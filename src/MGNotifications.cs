/*
 * Records in-game notices and shows the newest one in a HUD text. SendNotification appends a
 * Notification to the list, writes the notice type plus any building and product names into popup,
 * and activates it. It then asks EventsManager to update its count and show the popup. GetInstance
 * finds the object named MGNotifications on first use and keeps its component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// In-game notices (hints and warnings) shown to the player through EventsManager.
public class MGNotifications : MonoBehaviour
{
    public enum NotificationTypes
    {
        TWO_TYPES_OF_CARGO,
        AI_CROPFULL,
        VEHICLE_FULL,
        SPACE_FULL,
        AI_NOSEED,
        NO_SEEDS,
        AI_NOMONEY,
        AI_NOFUEL,
        LOW_FUEL,
        LOW_POWER,
        NO_FOOD,
        REFUELING,
        WRONG_ANGLE
    }

    public class Notification
    {
        public NotificationTypes type;
        public FarmBuilding building;
        public FarmProduct product;
    }

    /// <summary>
    /// Filled on the first GetInstance call and reused after that.
    /// </summary>
    static MGNotifications _instance;

    // The notices sent so far, newest last.
    public List<Notification> notifications = new List<Notification>();

    // Where the newest notice shows on the HUD.
    public Text popup;

    public static MGNotifications GetInstance()
    {
        if (_instance == null)
        {
            _instance = GameObject.Find("MGNotifications").GetComponent<MGNotifications>();
        }
        return _instance;
    }

    public void SendNotification(NotificationTypes type, FarmBuilding building = null, FarmProduct product = null)
    {
        Notification n = new Notification();
        n.type = type;
        n.building = building;
        n.product = product;
        notifications.Add(n);
        // Example: VEHICLE_FULL with a building named Silo shows "VEHICLE_FULL Silo"; the enum
        // name appears exactly as written.
        popup.text = type + (building != null ? " " + building.buildingName : "") + (product != null ? " " + product.productName : "");
        popup.gameObject.SetActive(true);
        EventsManager.GetInstance().UpdateNotificationCount();
        EventsManager.GetInstance().ShowNotificationPopup();
    }
}
