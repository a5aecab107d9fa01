/*
 * Steps an Animator's Move integer back one level: 2 becomes 1, and any other value becomes 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDealerBack : MonoBehaviour {
    
    public Animator anim;
    public Text txt;

    public void Back ()
    {
        if (anim.GetInteger("Move") == 2)
        {
            anim.SetInteger("Move", 1);
        } else
        {
            anim.SetInteger("Move", 0);
        } 
    }

}
