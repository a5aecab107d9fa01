/*
 * Slides the menu panel 70 units down to open and 70 up to close, recording the state in
 * UIControl.isMenuOpen. Closing also hides the building popup for the local network player.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public RectTransform header;

    public void OpenMenu()
    {
        // The move is relative to the current position, so opens and closes must alternate; every
        // unpaired call shifts the panel another 70.
        GetComponent<RectTransform>().localPosition = new Vector3(0, GetComponent<RectTransform>().localPosition.y - 70, 0);
        UIControl.GetInstance().isMenuOpen = true;
    }

    public void CloseMenu()
    {
        EventsManager.GetInstance().HideBuildingPopup(Player.GetInstance().networkPlayer);
        GetComponent<RectTransform>().localPosition = new Vector3(0, GetComponent<RectTransform>().localPosition.y + 70, 0);
        UIControl.GetInstance().isMenuOpen = false;
    }
}
