/*
 * One entry in the map accordion, bound to a building whose name, description and icon it shows. A
 * click asks the MapAccordion to expand this entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapAccordionItem : MonoBehaviour
{
    public GameObject header;
    public Text text;
    public Text headerText;
    public GameObject mapPoint;
    public bool isActive;
    public FarmBuilding building;
    public Image icon;
    
    private void OnEnable()
    {
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(() =>
        {
            ItemClicked();
        });
    }

    public void ItemClicked()
    {
        // The accordion is found by object name on every click; if it is absent or lacks the
        // component, the click does nothing.
        GameObject accordion = GameObject.Find("MapAccordion");
        if(accordion != null && accordion.GetComponent<MapAccordion>() != null)
        {
            accordion.GetComponent<MapAccordion>().ShowItem(this);
        }
    }

    public void Show()
    {
        // The localization callbacks build their key with Language.GetMD5 from the upper-cased
        // building name and description, evaluated whenever the TextLocalization asks.
        headerText.GetComponent<TextLocalization>().refreshString = () => Language.GetMD5(building.buildingName.ToUpper());
        text.GetComponent<TextLocalization>().refreshString = () => Language.GetMD5(building.buildingDescription.ToUpper());
        icon.sprite = building.buildingIcon;
    }
}
