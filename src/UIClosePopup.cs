/*
 * Plays the popup's closing animation by enabling the animator and setting its state to animNum
 * with open set to false.
 */
using UnityEngine;

public class UIClosePopup : MonoBehaviour
{
    public Animator anim;
    public int animNum = 2;

    public UIClosePopup()
    {
    }

    public void Close()
    {
        this.anim.enabled = true;
        this.anim.SetInteger("state", this.animNum);
        this.anim.SetBool("open", false);
    }
}
