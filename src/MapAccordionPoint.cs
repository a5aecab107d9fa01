/*
 * Marker on the map that forwards its clicks to its linked accordion item, so clicking a point
 * expands the same entry as clicking the list row.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapAccordionPoint : MonoBehaviour
{
    public MapAccordionItem item;

    private void OnEnable()
    {
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(() =>
        {
            PointClicked();
        });
    }

    void PointClicked()
    {
        item.ItemClicked();
    }
}
