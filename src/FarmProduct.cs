/*
 * A purchasable product asset whose stock counts live in the server player's preference store,
 * under keys built from productName. When reset is set, those counts are forced back to 0 on read.
 * The sell price is half the coin price rounded up, scaled when an active FarmPriceEvent targets
 * this product. A successful purchase delivers to a vehicle found by network id, either into its
 * fuel tank or as cargo. It then saves the vehicles for the current slot.
 */
using UnityEngine;
using UnityEngine.Networking;

public class FarmProduct : Inapp
{
    public string productName;
    public string productDescription;
    public string path;
    public string unit;
    public int unit_pack = 1;
    public int weight;
    /// <summary>
    /// Shared by amount and lastAmount as scratch, so it holds whichever was read last.
    /// </summary>
    protected int _amount;
    public bool reset;
    public string iconAtlasName;
    public string iconName;

    public int production = 1;
    public int consumption = 0;
    public int lastBuyPrice = 0;
    public int buyPrice = 0;

    public bool isVehicleFuel = false;


    public int sellCoinPrice
    {
        get
        {
            if( GameController.getInstance() != null && GameController.getInstance().currentEvent != null )
            {
                // The event is matched by exact type name, so a subclass of FarmPriceEvent would
                // not apply here.
                if( GameController.getInstance().currentEvent.GetType().ToString() == "FarmPriceEvent" )
                {
                    FarmPriceEvent currentPriceEvent = ( FarmPriceEvent )GameController.getInstance().currentEvent;
                    if( currentPriceEvent.product == this )
                    {
                        // Example: coinPrice 15 and multiplier 1.5 give 7.5 * 1.5 = 11.25, rounded
                        // up to 12; without the event 7.5 gives 8.
                        return Mathf.CeilToInt( ( coinPrice / 2f ) * currentPriceEvent.priceMulti );
                    }
                }
            }

            return Mathf.CeilToInt( ( coinPrice / 2f ) );
        }
    }

    public int amount
    {
        get
        {
            if( productName != string.Empty )
            {
                bool has = false;
                int data = -1;
                // A missing "amount_" key reads as 0.
                MgNetworkPlayer.GetServerPlayerInstance().PrefGetInt( "amount_" + productName, out data, out has );

                if( has )
                {
                    _amount = data;
                    if( reset )
                    {
                        MgNetworkPlayer.GetServerPlayerInstance().PrefSetInt( "amount_" + productName, 0 );
                        _amount = 0;
                    }
                }
                else
                {
                    _amount = 0;
                }

            }
            else
            {
                _amount = 0;
            }

            return _amount;
        }
        set
        {
            if( productName != string.Empty )
            {
                MgNetworkPlayer.GetServerPlayerInstance().PrefSetInt( "amount_" + productName, value );
                // Each write is persisted immediately.
                MGPlayerPrefs.Save();
            }
            else
            {
                throw new System.Exception( "Resource name undefined" );
            }
        }
    }

    /// <summary>
    /// Same read, reset and write pattern as amount, under the "last_amount_" key prefix.
    /// </summary>
    public int lastAmount
    {
        get
        {
            if( productName != string.Empty )
            {
                bool has = false;
                int data = -1;
                MgNetworkPlayer.GetServerPlayerInstance().PrefGetInt( "last_amount_" + productName, out data, out has );

                if( has )
                {
                    _amount = data;
                    if( reset )
                    {
                        MgNetworkPlayer.GetServerPlayerInstance().PrefSetInt( "last_amount_" + productName, 0 );
                        _amount = 0;
                    }
                }
                else
                {
                    _amount = 0;
                }
            }
            else
            {
                _amount = 0;
            }

            return _amount;
        }
        set
        {
            if( productName != string.Empty )
            {
                MgNetworkPlayer.GetServerPlayerInstance().PrefSetInt( "last_amount_" + productName, value );
                MGPlayerPrefs.Save();
            }
            else
            {
                throw new System.Exception( "Resource name undefined" );
            }
        }
    }

    public override void PurchaseSuccessful( int q, int vehId )
    {
        // vehId -1 means no vehicle, and nothing is delivered.
        if( vehId != -1 )
        {
            // vehId is a network instance id, resolved to the local copy of the vehicle.
            GameObject vehicle = ClientScene.FindLocalObject( new NetworkInstanceId( ( uint )vehId ) );
            if( vehicle != null )
            {
                if( q > 0 )
                {
                    Vehicle veh = vehicle.GetComponent<Vehicle>();
                    // A fuel product goes into the tank when the vehicle can't carry it as cargo.
                    // The tank is clamped to the vehicle's capacity: current 90, q 20, capacity
                    // 100 gives 100.
                    if (isVehicleFuel && !veh.CanPickup(this))
                    {
                        int newFuel = Mathf.Clamp(vehicle.GetComponent<Vehicle>().currentFuel + q, 0, vehicle.GetComponent<Vehicle>().vehicleObject.fuel);

                        vehicle.GetComponent<Vehicle>().currentFuel = newFuel;
                        // The new level is set locally and also sent to the server through
                        // CmdSetFuel.
                        vehicle.GetComponent<Vehicle>().CmdSetFuel(newFuel);
                        EventsManager.GetInstance().VehicleFuelChanged();
                    }
                    else
                    {
                        // Cargo is counted in units, q times unit_pack: q 3 with unit_pack 10 adds
                        // 30.
                        vehicle.GetComponent<Vehicle>().AddCargo(this, q * unit_pack);
                    }
                    // Save failures are reported, not rethrown, so the delivery stands.
                    try
                    {
                        VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
                    }
                    catch (System.IO.IOException e)
                    {

                        ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error", e.Message + " in FarmProduct.PurchaseSuccessful " + productName , e.StackTrace);

                    }
                    catch (System.Exception e)
                    {
                        ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error", e.Message + " in FarmProduct.PurchaseSuccessful " + productName , e.StackTrace);

                    }
                }
                else {
                    Log.Print("Products can't be purchased");
                }
            }
            else {
                Log.Print("Local vehicle not found");
            }
        }
    }

    public override void PurchaseFailed( int q, int vehId )
    {

    }
}
