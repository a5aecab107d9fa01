/*
 * Two parallel colour tables indexed by the same colour number, 0 to 7.
 */
using UnityEngine;

// Player colours by colour number (MgNetworkPlayer.playerColor, PlayerPrefs "PlayerColorNumber").
public static class FarmerColor
{
	public static Color[] colors = {
		new Color(0.2f, 0.6f, 1f), new Color(1f, 0.25f, 0.2f), new Color(0.3f, 0.85f, 0.3f), new Color(1f, 0.85f, 0.1f),
		new Color(0.7f, 0.35f, 1f), new Color(1f, 0.55f, 0.1f), new Color(0.1f, 0.9f, 0.9f), new Color(1f, 0.4f, 0.75f)
	};

	/// <summary>
	/// Each shirt colour is a darker tone of the colour at the same index, e.g. index 0's (0.2,
	/// 0.6, 1) pairs with (0.1, 0.35, 0.7).
	/// </summary>
	public static Color[] shirtColors = {
		new Color(0.1f, 0.35f, 0.7f), new Color(0.7f, 0.12f, 0.1f), new Color(0.15f, 0.5f, 0.15f), new Color(0.8f, 0.65f, 0.05f),
		new Color(0.45f, 0.2f, 0.7f), new Color(0.8f, 0.4f, 0.05f), new Color(0.05f, 0.55f, 0.55f), new Color(0.75f, 0.25f, 0.5f)
	};
}
