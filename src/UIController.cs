/*
 * Turns four assigned button objects on and off, with the two tool buttons always switched
 * together. A lazily found static instance lets other code reach it, and Start hides every button.
 */
using UnityEngine;

public class UIController : MonoBehaviour {
	static UIController _instance = null;
    /// <summary>
    /// Searches for the scene object named UIController only while nothing is cached. The result
    /// stays null until that object exists, and once found it is kept.
    /// </summary>
    public static UIController getInstance() {
        if (_instance == null && GameObject.Find("UIController") != null) {
            _instance = GameObject.Find("UIController").GetComponent<UIController>();
        }
        return _instance;
    }

    public GameObject enterButton;
    public GameObject exitButton;
	public GameObject toolUpButton;
	public GameObject toolDownButton;

    private void Start() {
        HideEnter();
        HideExit();
		HideToolsOptions();
    }

    public void ShowEnter() {
        enterButton.SetActive(true);
    }

    public void HideEnter() {
        enterButton.SetActive(false);
    }
    
    public void ShowExit() {
        exitButton.SetActive(true);
    }

    public void HideExit() {
        exitButton.SetActive(false);
    }
	
	public void ShowToolsOptions() {
		toolUpButton.SetActive(true);
		toolDownButton.SetActive(true);
	}
	
	public void HideToolsOptions() {
		toolUpButton.SetActive(false);
		toolDownButton.SetActive(false);
	}
}
