using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Base class for all FarmEquipment tools.
/// Will handle what tool behaviours to run when an object is inside the trigger
/// </summary>
public abstract class Tool : MonoBehaviour
{
	protected FarmEquipment equipment = null;
	protected FieldTool tool = null;

	public ParticleSystem ps;

	/// <summary>
	/// Triggers the plant enter.
	/// </summary>
	/// <param name="plant">Plant.</param>
	public abstract void TriggerPlantEnter(PlantObject plant);

	/// <summary>
	/// Determines whether the plant is correct for the tool type and stage.
	/// </summary>
	/// <returns><c>true</c> if this instance is correct type and stage the specified plant; otherwise, <c>false</c>.</returns>
	/// <param name="plant">Plant.</param>
	public abstract bool IsCorrectTypeAndStage(PlantObject plant);

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		equipment = GetComponent<FarmEquipment>();
		tool = GetComponent<FieldTool>();

		if (equipment == null)
			equipment = transform.parent.gameObject.GetComponent<FarmEquipment>();
		if (tool == null)
			tool = transform.parent.gameObject.GetComponent<FieldTool>();
	}

	/// <summary>
	/// Gets the field tool.
	/// </summary>
	/// <returns>The tool.</returns>
	public FieldTool GetTool()
	{
		return tool;
	}

	/// <summary>
	/// Gets the farm equipment.
	/// </summary>
	/// <returns>The equipment.</returns>
	public FarmEquipment GetEquipment()
	{
		return equipment;
	}
}
