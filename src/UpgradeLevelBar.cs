/*
 * Holds a level bar's active and inactive objects and its label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeLevelBar : MonoBehaviour {
	public GameObject active;
	public GameObject inactive;
	public Text text;
}
