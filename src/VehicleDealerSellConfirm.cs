/*
 * Popup that asks to confirm selling a vehicle. Show stores the carBox and the vehicle, sets the
 * name label and opens the Animator. Sell sells the stored vehicle through the network player and
 * saves the vehicles around the sale.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class VehicleDealerSellConfirm : MonoBehaviour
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

    /// <summary>
    /// The current slot is saved both before and after SellVehicle. IOException is caught before
    /// Exception because it derives from it. Either error is reported to ErrorEventsManager with
    /// the vehicle name and stack trace instead of being thrown on. Hide runs in every case, so the
    /// popup closes even when the sale or save fails.
    /// </summary>
    public void Sell()
    {
        try
        {
            VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);

            MgNetworkPlayer.GetInstance().SellVehicle(_vehicle);

            VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
        }
        catch (IOException e)
        {
            ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error",
                e.Message +" in VehicleDealerSellConfirm.Sell " + _vehicle.vehicleName
                , e.StackTrace);
        }
        catch (Exception e)
        {
            ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error",
                e.Message + " in VehicleDealerSellConfirm.Sell " + _vehicle.vehicleName + " in VehicleDealerSellConfirm.Sell " + _vehicle.vehicleName
                , e.StackTrace);
        }
    

        Hide();
    }

    public void Hide()
    {
        GetComponent<Animator>().SetBool("Open", false);
    }
}
