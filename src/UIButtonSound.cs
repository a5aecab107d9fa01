/*
 * Plays the game controller's button sound on every press, and does nothing when no GameController
 * instance exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonSound : MonoBehaviour, IPointerDownHandler, IEventSystemHandler
{
    public UIButtonSound()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GameController.getInstance() == null)
            return;
        GameController.getInstance().PlayButtonSound();
    }
}
