/*
 * A lazily created singleton over PlayerPrefs; every setter goes through Set, which writes and
 * saves at once and then raises OnGameSettingsChanged so listeners read the new values.
 */
using UnityEngine;

// Player settings kept in PlayerPrefs: graphics quality 0-2, steering type, tutorial state (0 on, 1 off).
public class GameSettings
{
	public delegate void GameSettingsChanged();
	public static event GameSettingsChanged OnGameSettingsChanged;

	private static GameSettings _instance;

	public static GameSettings GetInstance()
	{
		if (_instance == null) {
			_instance = new GameSettings();
		}
		return _instance;
	}

	public int GetGraphicsQuality()
	{
		// When unset, the quality is 1, the middle level.
		return PlayerPrefs.GetInt("GraphicsQuality", 1);
	}

	public void SetGraphicsQuality(int quality)
	{
		// Out-of-range values are clamped, e.g. 5 is stored as 2 and -1 as 0.
		Set("GraphicsQuality", Mathf.Clamp(quality, 0, 2));
	}

	public int GetSteeringType()
	{
		return PlayerPrefs.GetInt("SteeringType", (int)GameSteeringType.SteeringType.SLIDERS);
	}

	public void SetSteeringType(int type)
	{
		Set("SteeringType", type);
	}

	public int GetTutorialState()
	{
		return PlayerPrefs.GetInt("TutorialState", (int)TutorialActive.TutorialState.ON);
	}

	public void SetTutorialState(int state)
	{
		Set("TutorialState", state);
	}

	void Set(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
		if (OnGameSettingsChanged != null) {
			OnGameSettingsChanged();
		}
	}
}
