using System;
using System.Collections.Generic;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class WaypointProgressTracker : MonoBehaviour
    {
        // This script can be used to make objects follow a circuit of waypoints.

        // A reference to the waypoint-based route we should follow
        [SerializeField] private WaypointCircuit circuit;
        [SerializeField] float lookAheadForTargetOffset = 5f;
        // The offset ahead along the route that the we will aim for
        [SerializeField] float lookAheadForTargetFactor = .1f;
        // A multiplier adding distance ahead along the route to aim for, based on current speed
        [SerializeField] float lookAheadForSpeedOffset = 10;
        // The offset ahead only the route for speed adjustments (applied as the rotation of the waypoint target transform)
        [SerializeField] float lookAheadForSpeedFactor = .2f;
        // A multiplier adding distance ahead along the route for speed adjustments
        [SerializeField]
        private ProgressStyle progressStyle = ProgressStyle.SmoothAlongRoute;
        // wether to update the position smoothly along the route (good for curved paths) or just when we reach each waypoint.

        [SerializeField] private float pointToPointThreshold = 4;
        // proximity to waypoint which must be reached to switch target to next waypoint : only used in PointToPoint mode.

        public List<Transform> points = new List<Transform>();
        public List<Vector3> points2 = new List<Vector3>();

        private float dist = 1;

        public WaypointCircuit.RoutePoint targetPoint { get; private set; }
        public WaypointCircuit.RoutePoint speedPoint { get; private set; }
        public WaypointCircuit.RoutePoint progressPoint { get; private set; }

        private void OnDrawGizmos()
        {
            if (points2.Count > 0)
            {
                var c = points2[0];
                Gizmos.DrawCube(c, UnityEngine.Vector3.one / 2);
                foreach (var p in points2)
                {
                    Gizmos.DrawLine(c, p);
                    c = p;
                }
            }
        }

        private int size = 0;
        public enum ProgressStyle
        {
            SmoothAlongRoute,
            PointToPoint,
        }


        public UnityStandardAssets.Vehicles.Car.CarAIControl control;
        private Vehicle currentCar;

        public Transform target;

        private float progressDistance; // The progress round the route, used in smooth mode.
        private int progressNum; // the current waypoint number, used in point-to-point mode.
        private Vector3 lastPosition; // Used to calculate current speed (since we may not have a rigidbody component)
        private float speed; // current speed of this object (calculated from delta since last frame)

        // setup script properties
        private Transform[] waypoints;
        public Transform startPoint;

        // Use this for initialization
        private void Start()
        {

        }

        public void Init(int s, Vehicle car)
        {
            currentCar = car;
            size = s;
            points2 = new List<Vector3>();
            // we use a transform to represent the point to aim for, and the point which
            // is considered for upcoming changes-of-speed. This allows this component
            // to communicate this information to the AI without requiring further dependencies.

            // You can manually create a transform and assign it to this component *and* the AI,
            // then this component will update it, and the AI can read it.
            if (target == null)
            {
                target = new GameObject(name + " Waypoint Target").transform;
            }

            // Set before the field checks so the AI has a target even when Init returns early.
            control.SetTarget(target);

            if (car.activeField == null) return;
            Transform po = null;
            int pi = 0;
            // Plants 1000 units or more away are never chosen; if none is closer, Init returns
            // before progressNum is set.
            float mini = 1000;
            for (int i = 0; i < car.activeField.boundPlants.Count; i++)
            {
                float dist = UnityEngine.Vector3.Distance(car.activeField.boundPlants[i].transform.position, car.gameObject.transform.position);
                if (mini > dist)
                {
                    mini = dist;
                    po = car.activeField.boundPlants[i].transform;
                    pi = i;
                }
            }

            if (po == null) return;

            // Starts at index 1, so the first route point is never the initial target.
            progressNum = 1;
        }

        private void Update()
        {
            // points2 must hold more than progressNum entries before Update runs; Init leaves it
            // empty.
            Vector3 direction = points2[progressNum] - transform.position;
            if (direction.magnitude < pointToPointThreshold)
            {
                // Reaching the last point stops the AI; the index then wraps to 0 through the
                // modulo below.
                if (progressNum + 1 >= points2.Count)
                {
                    currentCar.StopAI();
                }
                progressNum = (progressNum + 1) % points2.Count;
            }
            dist = Vector3.Distance(target.position, points2[progressNum]);
            // Mathf.Lerp clamps t, so the divisor factor runs from 1.5 at speed 0.7 or less to 0.5
            // at 1.7 or more; speed 1.2 with dist 10 gives factor 1 and a step of deltaTime/10.
            float t = control.speed - 0.7f;
            // While another vehicle is detected the target marker does not advance.
            if (!control.vehicleDetected)
            {
                // Closer points get larger steps; at dist 0 the factor is infinite and
                // Vector3.Lerp clamps it, snapping the target onto the point.
                target.position = Vector3.Lerp(target.position, points2[progressNum], Time.deltaTime * (1 / (dist * Mathf.Lerp(1.5f, 0.5f, t))));
            }
            lastPosition = transform.position;
        }
    }
}
