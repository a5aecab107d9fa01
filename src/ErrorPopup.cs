/*
 * Shows an error message in a popup and hides it about three seconds later, timed in Update with
 * frame time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ErrorPopup : MonoBehaviour {
		
	private float         timer;
	private bool          closeStatus;
	
	public Text           label;
	public GameObject     popup;

	void Update() 
	{
		if (closeStatus)
		{
			timer += Time.deltaTime;
			if (timer > 3f)
			{
				timer = 0f;
				closeStatus = false;
				popup.SetActive(false);
			}
				
		}
	}
	
	void OnEnable()
	{

	}
	
	void OnDisable()
	{
		
	}
	
	public void GameException(String title, String message, String stacktrace)
	{
		// Resetting the timer makes each new error restart the full three-second display.
		timer = 0f;
		popup.SetActive(true);
		label.text = message;
		closeStatus = true;
	}
}
