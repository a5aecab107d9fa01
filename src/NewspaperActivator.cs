/*
 * Opens the newspaper Animator with the headline of GameController's current event; ShowNewspaper
 * is subscribed to EventsManager.OnShowNewspaperPopup only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

// Opens the newspaper popup with the headline of today's event (EventsManager.ShowNewspaper).
public class NewspaperActivator : MonoBehaviour
{
	private static NewspaperActivator _instance = null;

	public Animator newspaper;
	public Text headline;

	public static NewspaperActivator getInstance ()
	{
		return _instance;
	}

	void Awake ()
	{
		_instance = this;
	}

	void OnEnable ()
	{
		EventsManager.OnShowNewspaperPopup += ShowNewspaper;
	}

	void OnDisable ()
	{
		EventsManager.OnShowNewspaperPopup -= ShowNewspaper;
	}

	public void Open ()
	{
		EventsManager.GetInstance ().ShowNewspaper ();
	}

	void ShowNewspaper ()
	{
		FarmEvent farmEvent = GameController.getInstance ().currentEvent;
		// With no current event the previous headline text stays, but the paper still opens.
		if (farmEvent != null) {
			headline.text = farmEvent.GetText ();
		}
		newspaper.SetBool ("Open", true);
	}
}
