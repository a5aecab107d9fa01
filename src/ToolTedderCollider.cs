/*
 * Adds the isTriggered flag that ToolTedder checks and clears on Reset.
 */
using UnityEngine;

public class ToolTedderCollider : ToolCollider
{
	public bool isTriggered;
}
