using UnityEngine;

// The popup of the outside link, opened while the player stands at the LinkActivator.
public class LinkPopup : MonoBehaviour
{
	private static LinkPopup _instance = null;

	public static LinkPopup getInstance ()
	{
		return _instance;
	}

	void Awake ()
	{
		_instance = this;
	}

	public void OpenPopup ()
	{
		GetComponent<Animator> ().SetBool ("Open", true);
	}

	public void ClosePopup ()
	{
		GetComponent<Animator> ().SetBool ("Open", false);
	}
}
