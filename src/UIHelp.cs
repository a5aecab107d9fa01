/*
 * Shows or hides a help panel by toggling its content object.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIHelp : MonoBehaviour
{
    public GameObject content;
    public void Show()
    {
        content.SetActive(true);
    }

    public void Close()
    {
        content.SetActive(false);
    }
}
