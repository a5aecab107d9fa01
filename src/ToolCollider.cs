using UnityEngine;

/// <summary>
/// Component for tools mounted in FarmEquipment, these derive from Tool
/// These tools will handle what behaviours to run as a plant resides in this trigger
/// </summary>
public class ToolCollider : MonoBehaviour {

	/// <summary>
	/// Parent denotes the Tool for this Component
	/// </summary>
	public Tool parent;

	public ParticleSystem ps;

	/// <summary>
	/// I know this is redundant but must make sure every possible plant representation
	/// is recognised
	/// </summary>
	/// <param name="col">Col.</param>
	void OnTriggerEnter(Collider col) {
		if (col.CompareTag("Field_AI")) {
			Field field = col.gameObject.GetComponentInChildren<Field>();		
			if (!field.activeColliders.Contains(this)) {
				field.activeColliders.Add(this);
			}
		}
	}

	void OnTriggerExit(Collider col) {
		if (parent.GetEquipment() != null && parent.GetEquipment().isActive && col.CompareTag("Field_AI")) {
			Field field = col.gameObject.GetComponentInChildren<Field>();
			if (field.activeColliders.Contains(this)) {
				field.activeColliders.Remove(this);
			}
		}
	}
}
