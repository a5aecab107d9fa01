using UnityEngine;

// One named tutorial: its pages, and whether the player has seen it (kept in PlayerPrefs by name).
public class TutorialObject : ScriptableObject
{
	[System.Serializable]
	public class TutorialScreen
	{
		public string headerText = "";
		public string descriptionText = "";
		public string page = "";
		public string image = "";
	}

	public TutorialScreen[] screens = new TutorialScreen[0];

	public bool isDone {
		get { return PlayerPrefs.GetInt("TutorialDone_" + name) == 1; }
		set {
			PlayerPrefs.SetInt("TutorialDone_" + name, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}
