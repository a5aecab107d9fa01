/*
 * Forwards pointer enter, exit, down and up events to four UnityEvents configured in the
 * inspector. A press also disables the nearest parent ScrollRect, so pressing and dragging the
 * button does not scroll the list. Release re-enables that same ScrollRect.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonExtension : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler, IPointerExitHandler, IPointerEnterHandler
{
    public UnityEvent pointerDownActions;
    public UnityEvent pointerUpActions;
    public UnityEvent pointerEnterActions;
    public UnityEvent pointerExitActions;
    private ScrollRect scrollRect;

    public UIButtonExtension()
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.pointerEnterActions.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.pointerExitActions.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Looked up on every press and kept so that OnPointerUp re-enables the same ScrollRect.
        this.scrollRect = this.gameObject.GetComponentInParent<ScrollRect>();
        if (this.scrollRect != null)
            this.scrollRect.enabled = false;
        this.pointerDownActions.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (this.scrollRect != null)
            this.scrollRect.enabled = true;
        this.pointerUpActions.Invoke();
    }
}
