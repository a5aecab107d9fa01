using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonSound : MonoBehaviour, IPointerDownHandler, IEventSystemHandler
{
    public UIButtonSound()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // No sound is played while no GameController exists.
        if (!((Object) GameController.getInstance() != (Object) null))
            return;
        GameController.getInstance().PlayButtonSound();
    }
}
