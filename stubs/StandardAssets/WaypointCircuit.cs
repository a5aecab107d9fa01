// Stand-in for Unity Standard Assets (Utility WaypointCircuit), written from its callers.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    // The game routes its AI through WaypointProgressTracker's own points; only the route point type is used.
    public class WaypointCircuit : MonoBehaviour
    {
        public struct RoutePoint
        {
            public Vector3 position;
            public Vector3 direction;
            public RoutePoint(Vector3 position, Vector3 direction) { this.position = position; this.direction = direction; }
        }
    }
}
