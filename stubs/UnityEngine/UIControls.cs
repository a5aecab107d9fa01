// Stand-in for the Unity engine (UnityEngine.UI controls and layout), written from the game's callers.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    // A click is raised by the start or a test with onClick.Invoke().
    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool on;

        // A change turns the other toggles of the group off (when turned on), then fires onValueChanged.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (value == on) return;
                on = value;
                if (value && group != null) group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }
    }

    // The group's members are the active toggles whose group is this one.
    public class ToggleGroup : UIBehaviour
    {
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in FindObjectsOfType<Toggle>()) if (t.group == this && t != toggle) t.isOn = false;
        }
        public void SetAllTogglesOff() { NotifyToggleOn(null); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float min, max = 1f, current;

        // Changing a bound clamps the value again, which fires onValueChanged if it moved.
        public float minValue { get { return min; } set { if (value != min) { min = value; Set(current); } } }
        public float maxValue { get { return max; } set { if (value != max) { max = value; Set(current); } } }
        public float value { get { return current; } set { Set(value); } }

        void Set(float v)
        {
            v = Mathf.Clamp(v, min, max);
            if (v == current) return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public Vector2 normalizedPosition;
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight = -1f;
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
    }
}
