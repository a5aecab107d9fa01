/*
 * Holds two per-box flags; its methods do nothing.
 */
using UnityEngine;

public class TutorialBox : MonoBehaviour
{
    public bool showNext;
    public bool isLast;

    public TutorialBox()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
