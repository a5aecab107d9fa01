using UnityEngine;

// The checkbox colliders of one vehicle or tool (FarmEquipment.checkboxes).
public class Checkboxes : MonoBehaviour
{
	public Checkbox[] checkboxes;

	void Awake()
	{
		if (checkboxes == null || checkboxes.Length == 0) {
			checkboxes = GetComponentsInChildren<Checkbox>(true);
		}
	}

	// Ready when every checkbox of that type (every checkbox for DEFAULT, which accepts any) is inside a building trigger.
	public bool isReady(BuildingTrigger.TriggerTypes type)
	{
		bool any = false;
		foreach (Checkbox c in checkboxes) {
			if (c == null || (type != BuildingTrigger.TriggerTypes.DEFAULT && c.triggerType != type)) continue;
			if (!c.isInside) return false;
			any = true;
		}
		return any;
	}
}
