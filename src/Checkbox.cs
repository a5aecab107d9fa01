using System.Collections.Generic;
using UnityEngine;

// A vehicle's trigger collider that building triggers react to; it knows whether it is inside one.
public class Checkbox : MonoBehaviour
{
	public BuildingTrigger.TriggerTypes triggerType;

	private List<Collider> triggers = new List<Collider>();

	public bool isInside {
		get {
			triggers.RemoveAll(t => t == null);
			return triggers.Count > 0;
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.GetComponent<BuildingTrigger>() != null && !triggers.Contains(col)) {
			triggers.Add(col);
		}
	}

	void OnTriggerExit(Collider col)
	{
		triggers.Remove(col);
	}
}
