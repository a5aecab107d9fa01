/*
 * Implements a button that switches the global tutorial setting. Each button has a type (ON or
 * OFF). Its activeState object is hidden when the stored setting equals that type and shown
 * otherwise. A click stores the button's type and makes the buttons in otherButtons recheck, so
 * only the chosen button's activeState is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialActive : MonoBehaviour
{
    public TutorialActive.TutorialState type;
    public TutorialActive[] otherButtons;
    public GameObject activeState;
    public bool isSwitch;

    public TutorialActive()
    {
    }

    private void Awake()
    {
        // Clears listeners set in the editor so that a click runs only ChangeTutorialState.
        this.GetComponent<Button>().onClick.RemoveAllListeners();
        this.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(() => this.ChangeTutorialState()));
    }

    private void OnEnable()
    {
        // The stored int maps to the enum by position: 0 is ON and 1 is OFF.
        TutorialActive.TutorialState tutorialState = (TutorialActive.TutorialState) GameSettings.GetInstance().GetTutorialState();
        if (tutorialState == this.type)
            this.activeState.SetActive(false);
        else
            this.activeState.SetActive(true);
    }

    private void ChangeTutorialState()
    {
        GameSettings.GetInstance().SetTutorialState((int) this.type);
        foreach (TutorialActive tutorialActive in this.otherButtons)
            tutorialActive.CheckState();
        this.activeState.SetActive(false);
    }

    public void Disable()
    {
        this.activeState.SetActive(false);
    }

    public void Enable()
    {
        this.activeState.SetActive(true);
    }

    public void CheckState()
    {
        TutorialActive.TutorialState tutorialState = (TutorialActive.TutorialState) GameSettings.GetInstance().GetTutorialState();
        if (tutorialState == this.type)
            this.activeState.SetActive(false);
        else
            this.activeState.SetActive(true);
    }

    public enum TutorialState
    {
        ON,
        OFF,
    }
}
