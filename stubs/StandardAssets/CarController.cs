// Stand-in for Unity Standard Assets (Vehicles.Car CarController), written from its callers.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    // Move sets the inputs; FixedUpdate turns them into speed and moves the car, plainly.
    public class CarController : MonoBehaviour
    {
        public float MaxSpeed = 20f;
        public float MaxSteerAngle = 25f;
        public float CurrentSpeed { get; private set; }
        public float BrakeInput { get; private set; }
        public float AccelInput { get; private set; }
        public float CurrentSteerAngle { get; private set; }

        public void Move(float steering, float accel, float footbrake, float handbrake)
        {
            CurrentSteerAngle = Mathf.Clamp(steering, -1f, 1f) * MaxSteerAngle;
            AccelInput = Mathf.Clamp01(accel);
            BrakeInput = Mathf.Clamp01(Mathf.Max(-footbrake, handbrake));
        }

        void FixedUpdate()
        {
            float dt = Time.deltaTime;
            CurrentSpeed = Mathf.MoveTowards(CurrentSpeed, AccelInput * MaxSpeed, (AccelInput > 0f ? 5f : 1f + 10f * BrakeInput) * dt);
            transform.Rotate(0f, CurrentSteerAngle * CurrentSpeed / MaxSpeed * dt, 0f);
            transform.position += transform.forward * CurrentSpeed * dt;
        }
    }
}
