/*
 * Controls the vehicle dealer screen and holds references to its list, scroll area and
 * confirmation popups. While the screen is enabled the active vehicle is paused, and it is resumed
 * when the screen is disabled. Enabling also triggers the dealer tutorial and shows the right-side
 * overlay, which HideOverlay turns off.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class VehicleDealer : MonoBehaviour
{
    public FarmVehiclesList vehiclesList;
    public RectTransform carBox;
    public ScrollRect vehicleScroll;
    public VehicleDealerConfirm confirmPopup;
    public VehicleDealerFull fullPopup;
    public VehicleDealerSellConfirm sellConfirm;
    public VehicleDealerBuyConfirm buyConfirm;
    public GameObject rightSideOverlay;

    /// <summary>
    /// Serializable so entries can be set in the Inspector; the button itself is exposed read-only
    /// through the Button property.
    /// </summary>
    [System.Serializable]
    public class DealerVehiclesEntry
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        public FarmVehicle.FarmVehicleTypes type;
        [SerializeField]
        public FarmVehicle.FarmVehicleSubtypes subtype;

        public Button Button
        {
            get
            {
                return button;
            }
        }

    }
   
    void OnEnable()
    {
        if (Player.GetInstance().GetActiveVehicle() != null)
        {
            Player.GetInstance().GetActiveVehicle().PauseVehicle();
        }
        TutorialManager.GetInstance().TriggerTutorial("CarDealer");
        rightSideOverlay.SetActive(true);
    }

 
    /// <summary>
    /// Unlike OnEnable, this checks the Player instance itself for null before resuming the
    /// vehicle.
    /// </summary>
    void OnDisable()
    {
        if (Player.GetInstance() != null && Player.GetInstance().GetActiveVehicle() != null)
        {
            Player.GetInstance().GetActiveVehicle().ResumeVehicle();
        }
    }


    public void HideOverlay()
    {
        rightSideOverlay.SetActive(false);
    }
}
