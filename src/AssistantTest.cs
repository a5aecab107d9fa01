/*
 * Holds a player transform, two Plant references and a step counter, and draws a gizmo line
 * between both plants once both are assigned.
 */
using UnityEngine;
public class AssistantTest : MonoBehaviour
{
    public Transform player;
    public Plant firstPoint;
    public Plant nextPoint;

    public int step = 1;
    void Start()
    {
    }
    void Update()
    {
    }
    public void UpdatePoints()
    {
    }
    private void OnDrawGizmos()
    {
        if (firstPoint != null && nextPoint != null)
            Gizmos.DrawLine(nextPoint.transform.position, firstPoint.transform.position);
    }
}
