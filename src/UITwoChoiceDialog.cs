/*
 * A single reusable two-choice dialog. Show stores two callbacks and fills the texts on the shared
 * instance, and each button handler plays a sound, hides the dialog and runs its callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITwoChoiceDialog : MonoBehaviour
{
	static UITwoChoiceDialog mInstance = null;

	public Text mainText;
	public Text confirmButtonText;
	public Text declineButtonText;

	Action mConfirmAction = null;
	Action mDeclineAction = null;

	/// <summary>
	/// The first instance to wake becomes the shared one and starts hidden. Any later copy destroys
	/// its own object.
	/// </summary>
	void Awake ()
	{
		if (mInstance == null) {
			mInstance = this;
			gameObject.SetActive (false);
		} else {
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Works only after an instance has run Awake, because it writes through mInstance. Labels are
	/// upper-cased, so "yes" shows as YES.
	/// </summary>
	public static void Show (Action confirmAction, Action declineAction, string queryText, string confirmText="YES", string declineText="NO")
	{
		mInstance.mConfirmAction = confirmAction;
		mInstance.mDeclineAction = declineAction;
		mInstance.mainText.text = queryText;
		mInstance.confirmButtonText.text = confirmText.ToUpper();
		mInstance.declineButtonText.text = declineText.ToUpper();
		mInstance.gameObject.SetActive (true);
	}

	public void Confirm ()
	{
		GameController.getInstance().PlayButtonSound();
		// Hiding before the callback lets that callback call Show again and leave the dialog open.
		gameObject.SetActive (false);
		if (mConfirmAction != null) {
			mConfirmAction ();
		}
	}

	public void Decline ()
	{
		GameController.getInstance().PlayButtonSound();
		gameObject.SetActive (false);
		if (mDeclineAction != null) {
			mDeclineAction ();
		}
	}

	void OnDestroy ()
	{
		if (mInstance == this) {
			mInstance = null;
		}
	}
}
