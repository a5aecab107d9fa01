/*
 * Event that scales one product's price by priceMulti and builds its announcement from a random
 * localized template.
 */
using UnityEngine;

public class FarmPriceEvent : FarmEvent
{
    public FarmProduct product;
    public string[] upText;
    public string[] downText;
    public float priceMulti = 1;

    public override string GetText()
    {
        
        string text = string.Empty;
        float value = 0.0f;


        // Above 1 picks an up template, otherwise a down one. <VALUE> becomes the percent change:
        // priceMulti 1.5 gives 0.5, then 50; priceMulti 0.5 also gives 50.
        if( priceMulti > 1 )
        {
            text = Language.GetMD5( upText[ Random.Range( 0, upText.Length ) ].ToUpper() );
            value = priceMulti - 1.0f;
        }
        else
        {
            text = Language.GetMD5( downText[ Random.Range( 0, downText.Length ) ].ToUpper() );
            value = 1 - priceMulti;
        }
        
        text = text.Replace( "<NAME>", Language.GetMD5( product.productName.ToUpper()) );
        value = value * 100;
        text = text.Replace( "<VALUE>", value.ToString() );
         
       
        return text;

    }


}
