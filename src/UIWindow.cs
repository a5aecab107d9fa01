/*
 * Closes this window's animated panel when UIControl raises OnClosePopups, listening only while
 * the object is enabled.
 */
using UnityEngine;

public class UIWindow : MonoBehaviour
{
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        UIControl.OnClosePopups += UIControl_OnClosePopups;
    }

    private void OnDisable()
    {
        // Unsubscribing keeps the static event from calling a disabled or destroyed window.
        UIControl.OnClosePopups -= UIControl_OnClosePopups;
    }

    private void UIControl_OnClosePopups()
    {
        // The controller named OpenPanel uses lowercase open plus a state integer; other
        // controllers use a capitalized Open flag.
        if (animator.runtimeAnimatorController.name == "OpenPanel")
        {
            if (animator.GetBool("open"))
            {
                animator.SetInteger("state", 2);
                animator.SetBool("open", false);
            }
        }
        else
        {
            if (animator.GetBool("Open"))
            {
                animator.SetBool("Open", false);
            }
        }
    }
}
