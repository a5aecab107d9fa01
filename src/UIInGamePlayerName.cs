/*
 * Draws a player's name and coloured icon on the UI canvas at the screen position of a world
 * transform. SetName must run before SetPos, because SetPos reads the transform that SetName
 * stores. SetPos hides the label when the point is too far away, outside the central part of the
 * view, or behind the camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInGamePlayerName : MonoBehaviour {

    public Text nameLabel;
    public Image icon;

    private Canvas mCanvas;
    private Transform mWorldSpacePos;
    private RectTransform mRectTrans;

    private void Awake()
    {
        // Uses the first Canvas found in the scene as the parent for the label.
        mCanvas = FindObjectOfType<Canvas>();
        mRectTrans = GetComponent<RectTransform>();
    }

    public void SetName(Transform worldSpacePos, string name, Color iconColor = default(Color))
    {
        mWorldSpacePos = worldSpacePos;

        nameLabel.text = name.ToUpper();
        icon.color = iconColor;
        transform.SetParent(mCanvas.transform);
        // Being first among the canvas children makes the label draw behind the other UI.
        transform.SetAsFirstSibling();

        gameObject.SetActive(true);
    }

    public void SetPos()
    {
        if (Camera.main != null)
        {
            Vector3 v = mWorldSpacePos.position - Camera.main.transform.position;
            float mag = v.magnitude;

            // Labels more than 25 world units from the main camera are hidden.
            if (mag < 25)
            {
                Vector2 p = Camera.main.WorldToViewportPoint(mWorldSpacePos.position);

                // The dot product is positive only when the point is in front of the camera. The
                // viewport bounds keep the label within x 0.2–0.8 and y 0.05–0.95.
                if (p.x > 0.2f && p.y > 0.05f && p.x < 0.8f && p.y < 0.95f && Vector3.Dot(v, Camera.main.transform.forward) > 0)
                {
                    // Turns the viewport point into an offset from the screen centre; for example,
                    // x 0.75 on a 1920-wide screen gives (0.25 × 1920) = 480.
                    mRectTrans.anchoredPosition = new Vector2((p.x - 0.5f) * Screen.width, (p.y - 0.5f) * Screen.height);
                    gameObject.SetActive(true);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
