/*
 * Closes this panel by setting its Animator's Open flag to false.
 */
using UnityEngine;

public class UIUpgradeShed : MonoBehaviour {
	public void Hide() {
		GetComponent<Animator>().SetBool("Open", false);
	}
}
