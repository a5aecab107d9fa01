/*
 * Keeps a map filter's isActive flag in step with its Toggle, mirrors the flag to the animator,
 * and makes UIMap re-run CheckFilters on each change.
 */
using UnityEngine;

public class UIMapFilter : MonoBehaviour {
    public MapIconPoint.MapIconType[] types;
    public Animator animator;
    public UIMap uiMap;

    [HideInInspector]
    public bool isActive;

    UnityEngine.UI.Toggle toggle;

    void Awake()
    {
        toggle = GetComponent<UnityEngine.UI.Toggle>();
        isActive = toggle.isOn;
    }
    void OnEnable()
    {
        // On re-enable, the stored flag is reapplied to the toggle so the two cannot disagree.
        if (toggle.isOn != isActive)
        {
            toggle.isOn = isActive;
        }
        animator.SetBool("IsActive", isActive);
    }
    public void ValueChanged()
    {
        isActive = toggle.isOn;
        animator.SetBool("IsActive", isActive);
        uiMap.CheckFilters();
    }
}
