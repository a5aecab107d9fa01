/*
 * A sell point asset listing a price per product. GetPrice returns half the point's current price,
 * rounded up and scaled by an active FarmPriceEvent for that product. For a product not listed
 * here it returns half the product's coinPrice.
 */
using UnityEngine;
using System;

public class FarmSellPoint : ScriptableObject
{
    public string pointName;
    public FarmSellPointProduct[] sellProducts;

    [Serializable]
    public class FarmSellPointProduct
    {
        public FarmProduct product;

        public float currentPrice;

        public float lastPrice;

        public int GetSellPrice()
        {
            // Rounds to nearest with halves going to even, unlike GetPrice: currentPrice 13 gives
            // 6.5, which becomes 6 here but 7 from GetPrice.
            return Mathf.RoundToInt(currentPrice / 2);
        }
    }

    public FarmSellPointProduct GetSellProduct( FarmProduct product )
    {
        // The first entry for the product wins; null when it is absent.
        foreach(FarmSellPointProduct p in sellProducts)
        {
            if(p.product == product)
            {
                return p;
            }
        }

        return null;
    }

    public int GetPrice( FarmProduct product )
    {
        foreach( FarmSellPointProduct p in sellProducts )
        {
            if( p.product == product )
            {
                if( GameController.getInstance() != null && GameController.getInstance().currentEvent != null )
                {
                    if( GameController.getInstance().currentEvent.GetType().ToString() == "FarmPriceEvent" )
                    {
                        FarmPriceEvent currentPriceEvent = ( FarmPriceEvent )GameController.getInstance().currentEvent;
                        if( currentPriceEvent.product == product )
                        {
                            // currentPrice is a float, so halving keeps the fraction before
                            // rounding up.
                            return Mathf.CeilToInt( ( p.currentPrice / 2 ) * currentPriceEvent.priceMulti);
                        }
                    }
                }

                return Mathf.CeilToInt( ( p.currentPrice / 2 ) );
            }
        }

        return Mathf.CeilToInt( ( product.coinPrice / 2f ) );
    }
}
