using UnityEngine;

// Shows as many bale models on the trailer as it carries bales, up to showElements.
public class CargoBaleShow : MonoBehaviour
{
	public GameObject[] showElements;

	private int shown;

	void OnEnable()
	{
		EventsManager.OnVehicleCapacityChange += CapacityChanged;
		CapacityChanged(null);
	}

	void OnDisable()
	{
		EventsManager.OnVehicleCapacityChange -= CapacityChanged;
	}

	public void AddBale(FarmProduct product)
	{
		Show(shown + 1);
	}

	// Follows the trailer's cargo, e.g. after a load or a sale.
	void CapacityChanged(FarmEquipment vehicle)
	{
		FarmEquipment equipment = GetComponent<FarmEquipment>();
		if (equipment == null) return;
		int amount = 0;
		foreach (CargoProduct cp in equipment.cargo) {
			amount += cp.amount;
		}
		Show(amount);
	}

	void Show(int count)
	{
		shown = Mathf.Clamp(count, 0, showElements.Length);
		for (int i = 0; i < showElements.Length; i++) {
			showElements[i].SetActive(i < shown);
		}
	}
}
