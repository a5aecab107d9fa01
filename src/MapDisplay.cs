/*
 * Turns pointer input on a RawImage that shows the map render texture into map actions. A click
 * selects the item under the cursor in texture coordinates, a one-finger drag pans the UIMap
 * camera, and a two-finger pinch zooms. Only the first pointer pressed is tracked by pointerID;
 * others are used just to measure pinch distance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapDisplay : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler, IPointerUpHandler
{
    public float zoomSensitivity = 3;
    public UIMap UIMap;

    Vector2 origin;
    Vector2 direction;
    bool touched;
    int pointerID;
    Vector2 firstPos;
    float prevDist;
    float dist;
    /// <summary>
    /// Cached in Awake; its size converts rect coordinates into texture pixels.
    /// </summary>
    Texture renderTexture;

    void Awake()
    {
        renderTexture = GetComponent<UnityEngine.UI.RawImage>().texture;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Vector2 cursor = GetLocalCursor(eventData);
        UIMap.SelectItem(cursor);
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Only the first press is recorded, and it stays recorded until that same pointer is
        // released.
        if (!touched)
        {
            touched = true;
            pointerID = data.pointerId;
            origin = data.position;
        }
    }

    Vector2 GetLocalCursor(PointerEventData dat)
    {
        Vector2 pos;
        RectTransform transform = GetComponent<RectTransform>();
        Vector2 screenPos = dat.position;
        // Returns zero when the screen point cannot be mapped into the rect.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, screenPos, dat.pressEventCamera, out pos))
        {
            return Vector2.zero;
        }

        // Offsets are added and truncated to ints before scaling. Example: rect width 1000 and
        // texture width 500 give a factor of 2, so a local x of 100 becomes (100 + 1000) / 2 =
        // 550.
        int x = (int)pos.x + (int)transform.rect.width;
        int y = (int)pos.y + (int)(transform.rect.width / 2);

        float WidthScaleFactor = transform.rect.width / renderTexture.width;
        float heigthScaleFactor = transform.rect.height / renderTexture.height;

        return new Vector2(x / WidthScaleFactor, y / heigthScaleFactor);
    }

    public void OnDrag(PointerEventData data)
    {
        if (data.pointerId == pointerID)
        {
            // With two or more touches the tracked finger only stores its position as the pinch
            // anchor and does not pan.
            if (Input.touchCount > 1)
            {
                firstPos = data.position;
            }
            else
            {
                UIMap.MoveCamera(data.delta);
                // prevDist = -1 marks that no pinch distance exists yet, so the first two-finger
                // drag frame only records a distance.
                prevDist = -1;
            }
        }
        else if (Input.touchCount > 1)// if second touch added
        {
            dist = Vector2.Distance(firstPos, data.position);
            // A zoom fires only when the distance changes by more than zoomSensitivity between
            // drag events.
            if (prevDist != -1 && Mathf.Abs(prevDist - dist) > zoomSensitivity)
            {
                if (prevDist > dist)
                {
                    // Pinching in passes a positive amount; prevDist 200 and dist 150 give
                    // Zoom(7.5).
                    UIMap.Zoom(10 * (dist / prevDist));
                }
                else
                {
                    float ratio = 1;
                    if (dist != 0)
                    {
                        ratio = prevDist / dist;
                    }
                    // Spreading passes a negative amount; prevDist 150 and dist 200 give
                    // Zoom(-7.5). A zero distance falls back to a ratio of 1.
                    UIMap.Zoom(-10 * ratio);
                }
            }
            prevDist = dist;
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        // Only releasing the tracked pointer frees the tracking for a new first press.
        if (data.pointerId == pointerID)
        {
            direction = Vector2.zero;
            touched = false;
        }
    }
}
