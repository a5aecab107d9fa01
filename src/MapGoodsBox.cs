/*
 * A sell destination on the map. OnEnable prices each listed product from its sell price, raised
 * by distance and lowered by a small random cut, and sets the delivery time shown. SellGoods
 * removes all cargo of each listed product from the current vehicle. It pays coins immediately at
 * distance 0, or queues the sale in GameController.delayedSell with the wait time.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapGoodsBox : MonoBehaviour
{
    public int distanceLevel = 0;

    [System.Serializable]
    public class MapGoods
    {
        public FarmProduct product;
        public Text price;
        public int priceInt;
    }

    public MapGoods[] goods;

    public Text time;
    private int waitTime = 0;

    int wheatPriceInt;
    int cornPriceInt;
    int rapePriceInt;

    private void OnEnable()
    {
        foreach (var item in goods)
        {
            // Price = ceil(sellCoinPrice * (distanceLevel / 10 + 1 - r)) with r in 0.01–0.03.
            // Example: price 100, level 2, r 0.02 give 100 * 1.18 = 118. Prices are drawn again on
            // every enable.
            item.priceInt = Mathf.CeilToInt(item.product.sellCoinPrice * ((float)distanceLevel / 10 + 1 - Random.Range(0.01f, 0.03f)));
            item.price.text = item.priceInt.ToString();
        }
        if (distanceLevel == 0)
        {
            time.GetComponent<TextLocalization>().refreshString = () => Language.Get("Instant");
            waitTime = 0;
        }
        else
        {
            // Example: level 2 gives waitTime 150 and the label "2h 30min".
            waitTime = distanceLevel * 60 + 30;
            time.text = distanceLevel.ToString() + "h 30min";
        }
    }

    void Update()
    {
    }

    public void SellGoods()
    {
        if (Player.GetInstance().currentVehicle != null)
        {
            if (waitTime == 0)
            {
                // Only products present in cargo are sold, and each one's whole amount is sold.
                foreach (var item in goods)
                {
                    CargoProduct cp = Player.GetInstance().currentVehicle.GetCargo(item.product.path);
                    if (!cp.isNull)
                    {
                        int amount = cp.amount;
                        Player.GetInstance().currentVehicle.RemoveCargo(item.product.path, amount);
                        // Payment uses integer division by unit_pack; price 118, amount 250 and
                        // unit_pack 100 give 29500 / 100 = 295 coins.
                        MGPaymentSystem.getInstance().addCoins(item.priceInt * amount / item.product.unit_pack);
                    }
                }
            }
            else
            {
                foreach (var item in goods)
                {
                    CargoProduct cp = Player.GetInstance().currentVehicle.GetCargo(item.product.path);
                    if (!cp.isNull)
                    {
                        int amount = cp.amount;
                        Player.GetInstance().currentVehicle.RemoveCargo(item.product.path, amount);
                        // The cargo is removed at once, while the payment is handed to delayedSell
                        // together with waitTime.
                        GameController.getInstance().delayedSell.Add(item.product, amount, item.priceInt * amount / item.product.unit_pack, waitTime);
                    }
                }
            }
        }
    }
}
