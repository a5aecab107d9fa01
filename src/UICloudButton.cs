/*
 * Plays the Show animation on the cloud animator when MGFile reports the cloud ready, and on the
 * error animator otherwise. OnEnable deactivates the object as soon as it is enabled.
 */
using UnityEngine;

public class UICloudButton : MonoBehaviour
{
    public Animator cloudAnimator;
    public Animator errorAnimator;

    private void OnEnable()
    {
        gameObject.SetActive(false);
    }

    void OnClick()
    {
        if (MGFile.IsCloudReady())
        {
            cloudAnimator.Play("Show");
        }
        else
        {
            errorAnimator.Play("Show");
        }
    }
}
