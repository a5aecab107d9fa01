using UnityEngine;

// Runs the time of day while a game is on: day and night, and the lights a little before dusk and after dawn.
public class DayCycle : MonoBehaviour
{
	private static DayCycle _instance;

	public float dayDuration = 1200f;
	public float dayStartHour = 6f;
	public float nightStartHour = 20f;
	public float lightsOffset = 0.5f;
	public float startHour = 8f;
	public float currentHour = 8f;
	public bool isDay = true;

	private bool lightsOn;
	private bool isRunning;

	public static DayCycle GetInstance()
	{
		if (_instance == null) {
			GameObject go = GameObject.Find("DayCycle");
			if (go != null) {
				_instance = go.GetComponent<DayCycle>();
			}
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		if (!isRunning) return;
		currentHour = (currentHour + 24f * Time.deltaTime / dayDuration) % 24f;
		CheckTime(false);
	}

	void CheckTime(bool force)
	{
		EventsManager events = EventsManager.GetInstance();
		bool day = currentHour >= dayStartHour && currentHour < nightStartHour;
		if (force || day != isDay) {
			isDay = day;
			if (events != null) {
				if (day) events.StartDay(); else events.StartNight();
			}
		}
		bool lights = currentHour < dayStartHour + lightsOffset || currentHour >= nightStartHour - lightsOffset;
		if (force || lights != lightsOn) {
			lightsOn = lights;
			if (events != null) {
				if (lights) events.StartNightForLights(); else events.StartDayForLights();
			}
		}
	}

	string Key()
	{
		return "DayTime_" + GameController.getInstance().currentSlot;
	}

	// Restores the slot's time of day (or the start hour) and starts the cycle.
	public void Load()
	{
		currentHour = MGPlayerPrefs.HasKey(Key()) ? MGPlayerPrefs.GetFloat(Key()) : startHour;
		isRunning = true;
		CheckTime(true);
	}

	public void Save()
	{
		MGPlayerPrefs.SetFloat(Key(), currentHour);
	}

	public void Clear()
	{
		isRunning = false;
	}
}
