/*
 * Popup that asks to confirm a vehicle purchase. Show stores the box and the vehicle, sets the
 * name label and opens the Animator. Buy sends a purchase of the stored vehicle through the
 * network player, and Hide plays the close animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleDealerBuyConfirm : MonoBehaviour
{
    public Text vehicleName;

    private DealerCarBox _box;
    private FarmVehicle _vehicle;

    public void Show(DealerCarBox carBox, FarmVehicle vehicle)
    {
        vehicleName.text = vehicle.vehicleName + " ?";

        gameObject.SetActive(true);
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().SetBool("Open", true);

        _box = carBox;
        _vehicle = vehicle;
    }

    public void Buy()
    {
        MgNetworkPlayer.GetInstance().BuyItem(_vehicle, 1, -1, 1f);
        Hide();
    }

    public void Hide()
    {
        GetComponent<Animator>().SetBool("Open", false);
    }
}
