/*
 * Shows a farm field on the map as either owned or for sale. Build and every field-change event
 * run CheckField, which switches the buy button and views from iconPoint.field.IsUnlocked. The
 * event is only subscribed while the entry is enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MapItemField : MapItem
{
    public Button buyButton;
    public GameObject ownedField;
    public GameObject fieldToBuy;  
    public GameObject ownedText;  

    private void OnEnable()
    {
        EventsManager.OnFieldChangeAction += FieldChange;
    }

    private void OnDisable()
    {
        EventsManager.OnFieldChangeAction -= FieldChange;
    }

    void FieldChange(FarmField field)
    {
        CheckField();
    }

    public override void Build()
    {
        base.Build();
        CheckField();
    }

    void CheckField()
    {
        if (iconPoint.field.IsUnlocked)
        {
            buyButton.gameObject.SetActive(false);
            ownedField.SetActive(true);
            fieldToBuy.SetActive(false);
            ownedText.SetActive(true);
        }
        else
        {
            buyButton.gameObject.SetActive(true);
            ownedField.SetActive(false);
            fieldToBuy.SetActive(true);
            ownedText.SetActive(false);

        }
    }

    public void BuyField()
    {
         EventsManager.GetInstance().ShowFieldPopup(iconPoint.field.fieldObject, Player.GetInstance().networkPlayer);
    }
}
