/*
 * Looks up a tutorial by its asset name and hands it to TutorialUI unless it is done, no
 * TutorialUI exists, or GameSettings reports tutorials OFF.
 */
using UnityEngine;

// Shows a named tutorial once, unless tutorials are switched off.
public class TutorialManager : MonoBehaviour
{
	private static TutorialManager _instance;

	public TutorialObject[] tutorials;

	public static TutorialManager GetInstance()
	{
		if (_instance == null) {
			GameObject go = GameObject.Find("TutorialManager");
			if (go != null) {
				_instance = go.GetComponent<TutorialManager>();
			}
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void TriggerTutorial(string tutorialName)
	{
		if (GameSettings.GetInstance().GetTutorialState() == (int)TutorialActive.TutorialState.OFF) return;
		foreach (TutorialObject tutorial in tutorials) {
			if (tutorial != null && tutorial.name == tutorialName) {
				if (!tutorial.isDone && TutorialUI.GetInstance() != null) {
					TutorialUI.GetInstance().Show(tutorial);
				}
				// Returns at the first name match, so a later tutorial with the same name is never
				// shown, even when the first is done.
				return;
			}
		}
	}
}
