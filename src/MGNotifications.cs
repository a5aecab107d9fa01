using UnityEngine;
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

    static MGNotifications _instance;

    // The notices sent so far, newest last.
    public List<Notification> notifications = new List<Notification>();

    public static MGNotifications GetInstance()
    {
        if (_instance == null)
        {
            GameObject go = GameObject.Find("MGNotifications");
            if (go == null)
            {
                go = new GameObject("MGNotifications");
            }
            _instance = go.GetComponent<MGNotifications>();
            if (_instance == null)
            {
                _instance = go.AddComponent<MGNotifications>();
            }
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
        if (EventsManager.GetInstance() != null)
        {
            EventsManager.GetInstance().UpdateNotificationCount();
            EventsManager.GetInstance().ShowNotificationPopup();
        }
    }
}
