// Stand-in for Edy's Vehicle Physics (EVP.VehicleController), written from the game's callers.
using UnityEngine;

namespace EVP
{
    // Plain driving: throttle accelerates toward maxSpeedForward, brakes and drag slow it,
    // steering yaws like a bicycle with a 3 m wheelbase, and the transform moves forward by speed.
    public class VehicleController : MonoBehaviour
    {
        public float throttleInput;
        public float brakeInput;
        public float steerInput;
        public float handbrakeInput;
        public float maxSpeedForward = 20f;
        public float maxSteerAngle = 35f;
        public float acceleration = 4f;
        public float brakeDeceleration = 10f;
        public float drag = 1f;
        public float speed;
        // Set on a tool towed by a tractor: the tractor's body moves it, so it does not drive itself.
        public Rigidbody OverridenRigidbody;

        void FixedUpdate()
        {
            if (OverridenRigidbody != null) return;
            float dt = Time.deltaTime;
            float throttle = Mathf.Clamp(throttleInput, -1f, 1f);
            speed = Mathf.MoveTowards(speed, throttle * maxSpeedForward, (throttle != 0f ? acceleration : drag) * dt);
            speed = Mathf.MoveTowards(speed, 0f, Mathf.Clamp01(Mathf.Max(brakeInput, handbrakeInput)) * brakeDeceleration * dt);
            float steer = Mathf.Clamp(steerInput, -1f, 1f) * maxSteerAngle * Mathf.Deg2Rad;
            transform.Rotate(0f, speed * Mathf.Tan(steer) / 3f * Mathf.Rad2Deg * dt, 0f);
            transform.position += transform.forward * speed * dt;
        }
    }
}
