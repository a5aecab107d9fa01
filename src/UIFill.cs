/*
 * Sets an Image's fill amount from a fraction, optionally also shown as percentage text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFill : MonoBehaviour {

    public Image image;
    public Text percentageText;

    public void Set (float f)
    {
        image.fillAmount = f;
        if (percentageText != null)
        {
            // For example, 0.5 shows as "50%".
            percentageText.text = (100f * f).ToString() + "%";
        }
    }
}
