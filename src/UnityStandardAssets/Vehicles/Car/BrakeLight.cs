using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class BrakeLight : MonoBehaviour
    {
        public CarController car;            // The car controller that informs us about braking (usually inherited from a shared parent).


        private Renderer m_Renderer;         // Reference to the light(s)'s renderer.


        // Use this for initialization
        private void Start()
        {
            m_Renderer = GetComponent<Renderer>();
        }


        // Update is called once per frame
        private void Update()
        {
            // Positive brake input shows the light and zero hides it; the Renderer must sit on
            // this object.
            m_Renderer.enabled = car.BrakeInput > 0f;
        }
    }
}
