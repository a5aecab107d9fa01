/*
 * Reads the running game through its singletons and found objects and turns what it sees into one
 * block of text. Each part gets its own lines: the slot and game time, the HUD coin label, every
 * building's product amounts, every vehicle with its fuel and cargo, every field's cell count and
 * unlock state, the player's position, and the files in the persistent data folder.
 */
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static partial class World
{
	// What a player would see: the HUD's coins, the stock, the vehicles, the fields, the saved files.
	public static string Report()
	{
		StringBuilder sb = new StringBuilder();
		GameController gc = GameController.getInstance();
		sb.AppendLine("Slot " + gc.currentSlot + ", game time " + Time.time.ToString("F0") + " s");
		// This reads the HUD label's text rather than the economy, so it shows whatever the label
		// was last set to.
		sb.AppendLine("Coins (HUD): " + Object.FindObjectOfType<UICoinUpdate>().coinValue.text);
		foreach (FarmBuilding b in buildings) {
			foreach (BuildingProduct bp in b.buildingProducts) {
				sb.AppendLine("  " + b.buildingName + " " + bp.farmProduct.productName + ": " + bp.amount);
			}
		}
		foreach (Vehicle v in VehiclesManager.GetInstance().vehicles) {
			sb.Append("Vehicle " + v.vehicleObject.vehicleName + " at " + v.transform.position + ", fuel " + v.currentFuel);
			foreach (CargoProduct cp in v.cargo) {
				sb.Append(", " + cp.farmProductPath + " " + cp.amount);
			}
			sb.AppendLine();
		}
		foreach (Field f in Fields.GetInstance().fields) {
			sb.AppendLine("Field " + f.index + ": " + f.data.Length + " cells, unlocked " + f.IsUnlocked);
		}
		sb.AppendLine("Player at " + Player.GetInstance().transform.position);
		sb.Append("Saved:");
		// Directory.GetFiles lists only the files directly in this folder, not those in
		// subfolders. It throws if the folder does not exist.
		foreach (string file in Directory.GetFiles(Application.persistentDataPath)) {
			sb.Append(" " + Path.GetFileName(file));
		}
		return sb.AppendLine().ToString();
	}
}
