using UnityEngine;

// The building panel. Closing it gives the HUD back (EventsManager.HideBuildingPopup).
public class BuildingPopup : MonoBehaviour
{
	private static BuildingPopup _instance = null;

	public Animator noAnimalSpacePopup;

	public static BuildingPopup GetInstance ()
	{
		return _instance;
	}

	void Awake ()
	{
		_instance = this;
	}

	public void ShowNoAnimalSpacePopup ()
	{
		noAnimalSpacePopup.SetBool ("Open", true);
	}

	public void ClosePopup ()
	{
		GetComponent<Animator> ().SetBool ("Open", false);
		EventsManager.GetInstance ().HideBuildingPopup (MgNetworkPlayer.GetInstance ());
	}
}
