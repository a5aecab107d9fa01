/*
 * Holds references to a confirmation popup's message and its two buttons and labels; it has no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIConfimPopup : MonoBehaviour
{
    public Text text;
    public Button positiveButton;
    public Text positiveButtonLabel;
    public Button negativeButton;
    public Text pnegativeButtonLabel;

    public UIConfimPopup()
    {
    }
}
