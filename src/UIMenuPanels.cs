using UnityEngine;

// On the menu canvas: brings the main-menu panels back when a game ends.
public class UIMenuPanels : MonoBehaviour
{
	public GameObject[] panels;

	public void Show ()
	{
		foreach (GameObject panel in panels) {
			panel.SetActive (true);
		}
	}
}
