/*
 * Shows only the container whose steering type matches the current game setting, and checks again
 * whenever game settings change while the object is enabled.
 */
using UnityEngine;

public class UIDrivingType : MonoBehaviour {

	[System.Serializable]
	public class DrivingType
	{
		public GameSteeringType.SteeringType type;
		public GameObject container;
	};

	public DrivingType[] types;

	void OnEnable ()
	{
		GameSettings.OnGameSettingsChanged += CheckDrvingType;
		// Applies the current setting on enable instead of waiting for a settings change.
		CheckDrvingType ();
	}

	void OnDisable ()
	{
		GameSettings.OnGameSettingsChanged -= CheckDrvingType;
	}

	void CheckDrvingType ()
	{
		foreach (DrivingType type in types) {
			if ((int)type.type == GameSettings.GetInstance ().GetSteeringType ()) {
				type.container.SetActive (true);
			} else {
				type.container.SetActive (false);
			}
		}
	}
}
