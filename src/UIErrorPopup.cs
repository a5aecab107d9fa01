/*
 * Holds references to an error popup's message text, confirm button and button label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIErrorPopup : MonoBehaviour {

	public Text text;
	public Button confirmButton;
	public Text confirmButtonLabel;
}
