/*
 * Relays each reported game exception to analytics, subscribed only while the component is
 * enabled.
 */
using UnityEngine;

public class AnalyticsLogError : MonoBehaviour 
{
    public AnalyticsLogError() { }

	void OnEnable()
	{
		ErrorEventsManager.OnGameExceptionAction += GameExceptionAct;
	}
	
	void OnDisable()
	{
		ErrorEventsManager.OnGameExceptionAction -= GameExceptionAct;
	}

	void GameExceptionAct(string title, string message, string stacktrace)
	{
		// The value argument is fixed at zero.
		GoogleAnalyticsV3.instance.LogEvent(title, message, stacktrace, 0);
	}
}
