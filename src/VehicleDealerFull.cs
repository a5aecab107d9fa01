/*
 * Opens or closes this panel through its Animator's Open boolean.
 */
using UnityEngine;

public class VehicleDealerFull : MonoBehaviour {
	public void Show() {
		GetComponent<Animator>().SetBool("Open", true);
	}
	
	public void Hide() {
		GetComponent<Animator>().SetBool("Open", false);
	}
}
