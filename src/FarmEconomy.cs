/*
 * Sets sell prices for each product at every sell point. The first pass uses the base coin price,
 * and later passes pick a random deviation within maxSpread around it. An active price event for
 * the product scales the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class FarmEconomy : MonoBehaviour
{
    public float maxSpread = 0.1f;
    public List<FarmSellPoint> sellPoints = new List<FarmSellPoint>();

    public void SetNewPrices()
    {
        foreach (FarmSellPoint point in sellPoints)
        {
            foreach (FarmSellPoint.FarmSellPointProduct product in point.sellProducts)
            {
                float extraMulti = 1;

                if (GameController.getInstance().currentEvent.GetType().ToString() == "FarmPriceEvent")
                {
                    FarmPriceEvent priceEvent = (FarmPriceEvent)GameController.getInstance().currentEvent;

                    if (priceEvent.product == product.product)
                    {
                        extraMulti = priceEvent.priceMulti;
                    }
                }

                // Zero marks a product with no price yet; this first price is not rounded, and the
                // event multiplier does not apply to lastPrice.
                if (product.currentPrice == 0f)
                {
                    product.currentPrice = product.product.coinPrice * extraMulti;
                    product.lastPrice = product.product.coinPrice;
                }
                else
                {
                    product.lastPrice = product.currentPrice;

                    float spread = UnityEngine.Random.Range(-maxSpread, maxSpread);

                    // Based on the base price rather than the previous one, so prices do not
                    // drift: base 50 with spread 0.06 and no event gives 53.
                    product.currentPrice = Mathf.Round((product.product.coinPrice + (product.product.coinPrice * spread)) * extraMulti);
                }
            }
        }
    }
}
