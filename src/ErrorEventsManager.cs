/*
 * Relays game exceptions to whoever subscribed to the static event; the component is found lazily
 * by object name and survives scene loads.
 */
using UnityEngine;

public class ErrorEventsManager : MonoBehaviour
{
	private static ErrorEventsManager _instance = null;
	public delegate void GameExceptionAction(string title, string message, string stacktrace);
	public static event GameExceptionAction OnGameExceptionAction;

	// Use this for initialization
	void Awake () 
	{
		DontDestroyOnLoad (gameObject);	
	}

	public static ErrorEventsManager GetInstance()
	{
		if(_instance == null)
		{
			// The search repeats on each call until it succeeds, so null is returned while no
			// object has this name.
			GameObject go = GameObject.Find("ErrorEventsManager");
			if(go != null)
			{
				_instance = go.GetComponent<ErrorEventsManager> ();
			}
		}
	return _instance;
	}

	public void GameException(string title, string message, string stacktrace)
	{
		// Invoking a null delegate would throw, so raising is skipped when nobody subscribed.
		if (OnGameExceptionAction != null)
			OnGameExceptionAction(title, message, stacktrace);
	}
}
