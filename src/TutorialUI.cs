/*
 * Shows the screens of a TutorialObject one at a time. The instance is found through the
 * GameObject named "Tutorial". Show opens the first screen and pauses the active vehicle. Each
 * Close advances to the next screen until none remain. At that point it marks the object done,
 * hides the content and resumes the vehicle. currentPage always holds the index of the next
 * screen, because ShowPage increments it after displaying a screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialUI : MonoBehaviour
{
    public GameObject content;
    public GameObject[] pages;
    private int currentPage;
    private TutorialBox currentTutorial;
    private bool isShowing;
    public Text headerText;
    public Text descriptionText;
    public GameObject imageOverlay;
    public Image icon;
    public Text page;
    private TutorialObject _currentObject;
    private static TutorialUI _instance;

    public TutorialUI()
    {
    }

    private void Awake()
    {
        this.imageOverlay.SetActive(false);
    }

    /// <summary>
    /// Caches the component found on the "Tutorial" object. It returns null while no such object
    /// exists.
    /// </summary>
    public static TutorialUI GetInstance()
    {
        if (TutorialUI._instance == null)
        {
            GameObject go = GameObject.Find("Tutorial");
            if (go != null)
                TutorialUI._instance = go.GetComponent<TutorialUI>();
        }
        return TutorialUI._instance;
    }

    public void Show(TutorialObject tutorialObject)
    {
        // A second Show while a tutorial is open is ignored. An object with zero screens clears
        // the flag again and shows nothing.
        if (this.isShowing)
            return;
        this.isShowing = true;
        this.currentPage = 0;
        if (tutorialObject.screens.Length > 0)
        {
            this.content.SetActive(true);
            this._currentObject = tutorialObject;
            this.ShowPage(tutorialObject.screens[this.currentPage]);
            if (Player.GetInstance().GetActiveVehicle() == null)
                return;
            Player.GetInstance().GetActiveVehicle().PauseVehicle();
        }
        else
            this.isShowing = false;
    }

    private void ShowPage(TutorialObject.TutorialScreen screen)
    {
        this.headerText.text = screen.headerText;
        this.descriptionText.text = screen.descriptionText;
        this.page.text = screen.page;
        // An image name loads Resources/TutorialImages/<name>. An empty name hides both the icon
        // and its parent.
        if (screen.image != string.Empty)
        {
            this.icon.sprite = Resources.Load<Sprite>("TutorialImages/" + screen.image);
            this.icon.gameObject.SetActive(true);
            this.icon.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            this.icon.gameObject.SetActive(false);
            this.icon.transform.parent.gameObject.SetActive(false);
        }
        ++this.currentPage;
    }

    public void Close()
    {
        // With 3 screens, Show leaves currentPage at 1. Close then shows screen 1, then screen 2,
        // and the third Close finishes the tutorial.
        if (this._currentObject.screens.Length > this.currentPage)
        {
            this.ShowPage(this._currentObject.screens[this.currentPage]);
        }
        else
        {
            this._currentObject.isDone = true;
            this.isShowing = false;
            this.content.SetActive(false);
            if (Player.GetInstance().GetActiveVehicle() == null)
                return;
            Player.GetInstance().GetActiveVehicle().ResumeVehicle();
        }
    }
}
