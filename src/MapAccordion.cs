/*
 * Runs the map's accordion list, where at most one location entry is expanded and highlighted at a
 * time. While the map is enabled the active vehicle is paused, and it is resumed on disable.
 * OnEnable collapses every item, fills its text through Show and places the player marker.
 * ShowItem expands the clicked item and animates its point on the map.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapAccordion : MonoBehaviour
{
    /// <summary>
    /// Header and text colors for expanded and collapsed entries; inactiveBgColor also tints
    /// collapsed icons.
    /// </summary>
    public Color activeBgColor = new Color(35f / 255f, 35f / 255f, 35f / 255f);
    public Color activeTextColor = new Color(255f / 255f, 255f / 255f, 255f / 255);
    public Color inactiveBgColor = new Color(180f / 255f, 181f / 255f, 182f / 255f);
    public Color inactiveTextColor = new Color(255f / 255f, 255f / 255f, 255f / 255);
    public MapAccordionItem[] items;
    public GameObject playerPoint;

    LTDescr tweenColor;
    LTDescr tweenScale;

    private void OnEnable()
    {
        if (Player.GetInstance() != null && Player.GetInstance().GetActiveVehicle() != null)
        {
            Player.GetInstance().GetActiveVehicle().PauseVehicle();
        }

        foreach (var item in items)
        {
            // On enable every item starts collapsed at height 80, whatever was expanded before.
            item.GetComponent<LayoutElement>().preferredHeight = 80;
            item.header.GetComponent<Image>().color = inactiveBgColor;
            item.headerText.color = inactiveTextColor;
            item.isActive = false;
            item.Show();
        }
        if (Player.GetInstance() != null)
        {
            Transform playerTransform = Player.GetInstance().gameObject.GetComponent<Transform>();
            Vector3 position = Player.GetInstance().GetPosition();
            Vector3 rotation = Player.GetInstance().GetRotation();
            // The player's world x and z map to marker coordinates through a fixed scale and
            // offset; yaw is applied about -z so the marker turns with the player's heading.
            playerPoint.GetComponent<RectTransform>().localPosition = new Vector3(-730 + position.x * 2.15f, -640 + position.z * 2.15f, 0);
            playerPoint.GetComponent<RectTransform>().localRotation = Quaternion.AngleAxis(rotation.y, new Vector3(0, 0, -1));
        }
    }

    private void OnDisable()
    {
        if (Player.GetInstance() != null && Player.GetInstance().GetActiveVehicle() != null)
        {
            Player.GetInstance().GetActiveVehicle().ResumeVehicle();
        }
    }

    public void ShowItem(MapAccordionItem activeItem)
    {
        // Clicking the already expanded item does nothing, so its tweens are not restarted.
        if (activeItem.isActive)
        {
            return;
        }

        foreach (var item in items)
        {
            item.GetComponent<LayoutElement>().preferredHeight = 80;
            item.header.GetComponent<Image>().color = inactiveBgColor;
            item.headerText.color = inactiveTextColor;
            item.isActive = false;
            item.icon.color = inactiveBgColor;
            // Cancelling tweens and resetting scale and color stops the highlight on whichever
            // point was active before.
            LeanTween.cancel(item.mapPoint);
            item.mapPoint.transform.localScale = Vector3.one;
            item.mapPoint.GetComponent<Image>().color = inactiveTextColor;
        }

        float textHeight = activeItem.text.GetComponent<RectTransform>().sizeDelta.y;
        // The expanded height is the text height plus 120; text 200 high gives 320.
        activeItem.GetComponent<LayoutElement>().preferredHeight = textHeight + 120;

        activeItem.header.GetComponent<Image>().color = activeBgColor;
        activeItem.headerText.color = activeTextColor;
        activeItem.isActive = true;
        activeItem.icon.color = activeBgColor;
        // The point fades to red over one second while its scale pulses to 1.5 and back in a
        // ping-pong that repeats twice.
        tweenColor = LeanTween.color(activeItem.mapPoint.GetComponent<RectTransform>(), Color.red, 1f);
        tweenScale = LeanTween.scale(activeItem.mapPoint, new Vector3(1.5f, 1.5f, 1.5f), 0.5f).setLoopPingPong().setRepeat(2);  
    }
}
