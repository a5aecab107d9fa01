/*
 * Shows a grain dealer: after the base Build it uses the sell point's name as the header and binds
 * every price row to that sell point. Each Build call adds another newspaper listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapItemGrainDealer : MapItem
{

    public UIItemPrice[] prices;
    public Button showNewspaper;

    public override void Build()
    {
        base.Build();

        showNewspaper.onClick.AddListener(()=>ShowNewspaper());
        headerText.text = iconPoint.sellPoint.pointName.ToUpper();
        foreach (var price in prices)
        {
            price.sellPoint = iconPoint.sellPoint;
            price.Refresh();
        }
    }

    private void ShowNewspaper()
    {
        NewspaperActivator.getInstance().Open();
    }

}
