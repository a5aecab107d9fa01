/*
 * Turns an on-screen button into cross-platform virtual axis input. A press sets the Horizontal or
 * Vertical axis to plus or minus input, depending on type. While the button is held, FixedUpdate
 * raises input by 2 per second up to 1 and resends it for throttle and brake only. Steering
 * therefore keeps the value sent at press time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

public class UIArrowsSteering : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
{
    public UIArrowsSteering.ButtonType type;
    public float input;
    private float startInput;
    private bool pDown;

    public UIArrowsSteering()
    {
    }

    private void Awake()
    {
        // Keeps the inspector value so that each release can restore the starting strength.
        this.startInput = this.input;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this.pDown = true;
        switch (this.type)
        {
            case UIArrowsSteering.ButtonType.ARROW_LEFT:
                CrossPlatformInputManager.VirtualAxisReference("Horizontal").Update(-this.input);
                break;
            case UIArrowsSteering.ButtonType.ARROW_RIGHT:
                CrossPlatformInputManager.VirtualAxisReference("Horizontal").Update(this.input);
                break;
            case UIArrowsSteering.ButtonType.THROTTLE:
                CrossPlatformInputManager.VirtualAxisReference("Vertical").Update(this.input);
                break;
            case UIArrowsSteering.ButtonType.BREAK:
                CrossPlatformInputManager.VirtualAxisReference("Vertical").Update(-this.input);
                break;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Release zeroes the axis and sets input back to its starting value, so the next press
        // ramps up again.
        this.pDown = false;
        this.input = this.startInput;
        switch (this.type)
        {
            case UIArrowsSteering.ButtonType.ARROW_LEFT:
            case UIArrowsSteering.ButtonType.ARROW_RIGHT:
                CrossPlatformInputManager.VirtualAxisReference("Horizontal").Update(0.0f);
                break;
            case UIArrowsSteering.ButtonType.THROTTLE:
            case UIArrowsSteering.ButtonType.BREAK:
                CrossPlatformInputManager.VirtualAxisReference("Vertical").Update(0.0f);
                break;
        }
    }

    private void FixedUpdate()
    {
        if (!this.pDown)
            return;
        // In FixedUpdate, Time.deltaTime returns the fixed step. Starting at 0.3 with a step of
        // 0.02, input gains 0.04 per step and reaches the cap of 1 after about 0.35 seconds.
        this.input += Time.deltaTime * 2f;
        if (this.input >= 1.0)
            this.input = 1f;
        // Left and right are not resent here, so the rising input does not reach the Horizontal
        // axis.
        switch (this.type)
        {
            case UIArrowsSteering.ButtonType.THROTTLE:
                CrossPlatformInputManager.VirtualAxisReference("Vertical").Update(this.input);
                break;
            case UIArrowsSteering.ButtonType.BREAK:
                CrossPlatformInputManager.VirtualAxisReference("Vertical").Update(-this.input);
                break;
        }
    }

    public enum ButtonType
    {
        ARROW_LEFT,
        ARROW_RIGHT,
        THROTTLE,
        BREAK,
    }
}
