// Stand-in for Unity Standard Assets (CrossPlatformInput TouchPad, as the game modified it), written from its caller.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    // A touch area that drives two virtual axes; LoadControls forgets any touch in progress.
    public class TouchPad : MonoBehaviour
    {
        public string horizontalAxisName = "Mouse X";
        public string verticalAxisName = "Mouse Y";

        public void LoadControls()
        {
            foreach (string name in new[] { horizontalAxisName, verticalAxisName })
            {
                CrossPlatformInputManager.VirtualAxis axis = CrossPlatformInputManager.VirtualAxisReference(name);
                if (axis != null) axis.Update(0f);
            }
        }
    }
}
