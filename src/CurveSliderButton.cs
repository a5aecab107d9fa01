using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

// On-screen speed or steering slider: its value feeds a virtual axis.
public class CurveSliderButton : MonoBehaviour
{
	public Slider slider;
	public string axisName = "Vertical";

	void Awake ()
	{
		slider.onValueChanged.AddListener (SetAxis);
	}

	void SetAxis (float value)
	{
		CrossPlatformInputManager.VirtualAxisReference (axisName).Update (value);
	}

	// Back to neutral: slider and axis at 0.
	public void StartSlider ()
	{
		slider.value = 0f;
		SetAxis (0f);
	}
}
