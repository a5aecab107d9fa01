using UnityEngine;

// The main menu; its slot list is the GameController's.
public class UIMenu : MonoBehaviour
{
	private static UIMenu _instance = null;

	public static UIMenu GetInstance ()
	{
		return _instance;
	}

	void Awake ()
	{
		_instance = this;
	}

	public GameSlots slots {
		get { return GameController.getInstance ().gameSlots; }
	}
}
