using System;
using System.IO;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays in a world of its own, with its own save folder and the input at rest, as a fresh run of the game.
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "farmtest-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		foreach (string axis in new[] { "Horizontal", "Vertical", "Mouse X", "Mouse Y" }) {
			CrossPlatformInputManager.VirtualAxisReference(axis).Update(0f);
		}
		World.Build();
	}

	// A new slot started from the menu, after its first frame.
	protected GameSlots.GameSlot StartNewGame()
	{
		GameSlots.GameSlot slot = World.NewSlot();
		World.Play(slot);
		return slot;
	}

	// The same save folder, a new run of the game, the slot continued.
	protected GameSlots.GameSlot Restart(int slotNumber)
	{
		World.Build();
		GameSlots.GameSlot slot = GameController.getInstance().gameSlots.currentSlots.Find(s => s.slotNumber == slotNumber);
		World.Play(slot);
		return slot;
	}

	public void Dispose()
	{
		Engine.Reset();
		foreach (string dir in new[] { dataPath, dataPath + "_cloud" }) {
			if (Directory.Exists(dir)) {
				Directory.Delete(dir, true);
			}
		}
	}
}
