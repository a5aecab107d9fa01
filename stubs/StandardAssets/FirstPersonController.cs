// Stand-in for Unity Standard Assets (Characters.FirstPerson FirstPersonController, as the game modified it), written from its caller.
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets.Characters.FirstPerson
{
    // The player on foot: after Init (given to the local player only) it walks from the virtual axes.
    public class FirstPersonController : MonoBehaviour
    {
        public MonoBehaviour player; // the game's Player (src/ is not visible from here)
        public float walkSpeed = 5f;
        bool local;

        public void Init() { local = true; }

        void Update()
        {
            if (!local) return;
            Vector3 move = transform.right * CrossPlatformInputManager.GetAxis("Horizontal") + transform.forward * CrossPlatformInputManager.GetAxis("Vertical");
            if (move.magnitude > 1f) move = move.normalized;
            transform.position += move * walkSpeed * Time.deltaTime;
        }
    }
}
