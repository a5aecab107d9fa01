// Stand-in for Unity Standard Assets (CrossPlatformInput: CrossPlatformInputManager and its virtual axes), written from the game's callers.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    // The on-screen controls write the virtual axes and the game reads them.
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        static CrossPlatformInputManager()
        {
            foreach (string name in new[] { "Horizontal", "Vertical", "Mouse X", "Mouse Y" }) axes[name] = new VirtualAxis(name);
        }

        public static VirtualAxis VirtualAxisReference(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis : null;
        }

        public static float GetAxis(string name)
        {
            VirtualAxis axis = VirtualAxisReference(name);
            return axis == null ? 0f : axis.GetValue;
        }

        public class VirtualAxis
        {
            float value;
            public string name { get; private set; }
            public VirtualAxis(string name) { this.name = name; }
            public float GetValue { get { return value; } }
            public void Update(float value) { this.value = value; }
        }
    }
}
