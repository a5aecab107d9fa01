/*
 * Drives a vehicle toward a target by moving and turning its transform directly each physics step.
 * StartAI marks the Vehicle active and starts a once-per-second forward capsule cast. The cast
 * sets vehicleDetected, which FixedUpdate reads to ease speed toward zero instead of maxSpeed.
 * FixedUpdate does nothing until SetTarget supplies a target and the Vehicle's aiControler flag is
 * set.
 */
using UnityEngine;
using System.Collections;

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarAIControl : MonoBehaviour
    {

        public float maxSpeed = 2;
        public float speed = 2f;

        [SerializeField]
        private Transform m_Target;
        private Rigidbody m_Rigidbody;
        private Vehicle vehicle;
        public float rotate;
        public Transform rayCastPosition;
        [HideInInspector]
        public bool vehicleDetected = false;
        // Use this for initialization

        void Awake()
        {
            vehicle = GetComponent<Vehicle>();
            m_Rigidbody = GetComponent<Rigidbody>();
        }

        public void StartAI()
        {
            vehicle.isActive = true;
            // The coroutine is started by name so StopAI can stop it with the same string, and
            // renaming CheckCollision breaks both calls.
            StartCoroutine("CheckCollision");
        }

        public void StopAI()
        {
            StopCoroutine("CheckCollision");
        }

        IEnumerator CheckCollision()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                RaycastHit hit;
                // Sweeps a capsule of radius 0.5, spanning one unit up from rayCastPosition, three
                // units forward, hitting only colliders on the layer named Vehicle.
                if (Physics.CapsuleCast(rayCastPosition.position, rayCastPosition.position + transform.up, 0.5f, transform.forward, out hit, 3, 1 << LayerMask.NameToLayer("Vehicle")))
                {
                    vehicleDetected = true;
                }
                else
                {
                    vehicleDetected = false;
                }
            }
        }
        private void FixedUpdate()
        {
            if (!vehicle.aiControler)
                return;
            if (m_Target)
            {
                var heading = (m_Target.transform.position - transform.position);
                Quaternion direction = Quaternion.LookRotation(heading);
                float angle = Vector3.Angle(heading, transform.forward);

                bool right = true;
                // The sign of the cross product's y picks the turn side: facing +z with the target
                // at +x gives y = -1, so right becomes false.
                if (Vector3.Cross(heading, transform.forward).y < 0f)
                {
                    right = false;
                }

                // Outside a 30 degree cone the car stops turning toward the target and eases speed
                // toward -0.7, backing up while rotate builds.
                if (angle > 30)
                {
                    //target is not in front of AI
                    if (!right)
                    {
                        // rotate is cleared when it has the opposite sign, then grows by |speed|
                        // each step until its magnitude reaches or passes 20.
                        if(rotate < 0)
                        {
                            rotate = 0;
                        }
                        if (rotate < 20)
                        {
                            rotate += Mathf.Abs(speed);
                        }
                    }
                    else
                    {
                        if (rotate > 0)
                        {
                            rotate = 0;
                        }
                        if (rotate > -20)
                        {
                            rotate -= Mathf.Abs(speed);
                        }
                    }
                    speed = Mathf.Lerp(speed, -.7f, Time.deltaTime);
                }
                else
                {
                    rotate = 0;
                    if (!vehicleDetected)
                    {
                        // Time.deltaTime inside FixedUpdate is the fixed step, so at 0.02 s, going
                        // from speed 0 toward maxSpeed 2 gives 0.04.
                        speed = Mathf.Lerp(speed, maxSpeed, Time.deltaTime);
                    }
                    else
                    {
                        speed = Mathf.Lerp(speed, 0, Time.deltaTime);
                    }
                    transform.rotation = Quaternion.Slerp(transform.rotation, direction, Time.deltaTime);
                }
                transform.position += transform.forward * Time.deltaTime * speed;
            }
        }


        public void SetTarget(Transform target)
        {
            m_Target = target;
        }
    }
}
