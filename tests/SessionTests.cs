/*
 * Tests a game session from start to end: starting a new slot, saving, continuing, autosaving,
 * leaving to the menu, disconnecting, managing slots and moving a slot through the cloud. Facts
 * that continue a game save first and then call Restart with the slot number, and then compare the
 * restored values with what was set. SavedCoins builds a new GameSlots, so it reads the slots as a
 * new instance loads them and not from the running game. A failing save is caused by putting a
 * directory where the vehicles file belongs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class SessionTests : GameTest
{
	static int SavedCoins(int slot)
	{
		// Find returns null if the slot is missing, so reading coins then throws and fails the
		// test.
		return new GameSlots().currentSlots.Find(s => s.slotNumber == slot).coins;
	}

	[Fact]
	public void NewSlotGetsCoinsStartStockAndDefaultVehicles()
	{
		int started = 0;
		GameController.GameStarted onStarted = () => started++;
		EventsManager.GameStartedAction onEvents = () => started++;
		GameController.OnGameStarted += onStarted;
		EventsManager.OnGameStarted += onEvents;
		try {
			StartNewGame();
		} finally {
			GameController.OnGameStarted -= onStarted;
			EventsManager.OnGameStarted -= onEvents;
		}
		// Both handlers count: one GameController.OnGameStarted and one
		// EventsManager.OnGameStarted give 2.
		Assert.Equal(2, started);
		Assert.Equal(10000, MGPaymentSystem.getInstance().getCoins());
		Assert.Equal("10000", Object.FindObjectOfType<UICoinUpdate>().coinValue.text);
		Assert.Equal(2000, World.silo.GetProduct(World.wheat).amount);
		Assert.Equal(1000, World.fuelTank.GetProduct(World.fuel).amount);
		Vehicle tractor = Assert.Single(VehiclesManager.GetInstance().vehicles);
		Assert.Equal(200, tractor.currentFuel);
		Assert.True(GameController.getInstance().isGameActive);
	}

	[Fact]
	public void ContinuedSlotComesBackAsSaved()
	{
		GameSlots.GameSlot slot = StartNewGame();
		// 10000 - 2500 = 7500 is what the restarted game must show.
		MGPaymentSystem.getInstance().addCoins(-2500);
		World.silo.GetProduct(World.wheat).amount = 1500;
		VehiclesManager.GetInstance().vehicles[0].transform.position = new Vector3(30f, 0f, 5f);
		Player.GetInstance().transform.position = new Vector3(3f, 0f, 4f);
		DayCycle.GetInstance().currentHour = 15f;
		GameController.getInstance().GetDefault().SaveGame();

		Restart(slot.slotNumber);
		Assert.Equal(7500, MGPaymentSystem.getInstance().getCoins());
		Assert.Equal(1500, World.silo.GetProduct(World.wheat).amount);
		Vehicle tractor = Assert.Single(VehiclesManager.GetInstance().vehicles);
		Assert.Equal(new Vector3(30f, 0f, 5f), tractor.transform.position);
		Assert.Equal(new Vector3(3f, 0f, 4f), Player.GetInstance().transform.position);
		// The hour is compared to one decimal, because the clock keeps running between the save
		// and the check.
		Assert.Equal(15f, DayCycle.GetInstance().currentHour, 1);
	}

	[Fact]
	public void AutosaveRunsEvery120SecondsOfGameTime()
	{
		GameSlots.GameSlot slot = StartNewGame();
		MGPaymentSystem.getInstance().addCoins(-1000);
		// After 118 seconds no autosave has run, so the stored coins are still the starting 10000.
		// Three seconds more cross 120 and store 9000.
		Engine.RunSeconds(118f);
		Assert.Equal(10000, SavedCoins(slot.slotNumber));
		Engine.RunSeconds(3f);
		Assert.Equal(9000, SavedCoins(slot.slotNumber));
	}

	[Fact]
	public void GoToMenuSavesAndLeavesAndOffersRetryWhenTheSaveFails()
	{
		GameSlots.GameSlot slot = StartNewGame();
		MGPaymentSystem.getInstance().addCoins(-1000);
		string blocker = Path.Combine(dataPath, "vehicles_" + slot.slotNumber + ".mg");
		File.Delete(blocker);
		// A directory in place of the vehicles file makes the save fail.
		Directory.CreateDirectory(blocker);

		UIControl.GetInstance().GoToMenu();
		UITwoChoiceDialog dialog = World.choiceDialog;
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal("RETRY", dialog.confirmButtonText.text);
		Assert.Equal("EXIT WITHOUT SAVING", dialog.declineButtonText.text);
		// A failed save leaves the game running and offers RETRY or EXIT WITHOUT SAVING.
		Assert.True(GameController.getInstance().isGameActive);

		Directory.Delete(blocker);
		// With the directory gone, RETRY saves 9000 coins and then ends the session and stops the
		// network server.
		dialog.Confirm();
		Assert.False(GameController.getInstance().isGameActive);
		Assert.False(NetworkServer.active);
		Assert.Equal(9000, SavedCoins(slot.slotNumber));
	}

	[Fact]
	public void DisconnectEndsTheSessionTakesTheBalesAndShowsTheMenu()
	{
		StartNewGame();
		Object.Instantiate(World.strawBale).GetComponent<Bale>().isActive = true;
		// One frame lets the new bale become known to the game before the disconnect.
		Engine.RunFrame();
		bool ended = false;
		GameController.GameEnded onEnded = () => ended = true;
		GameController.OnGameEnded += onEnded;
		try {
			GameController.getInstance().Disconnect(true);
		} finally {
			GameController.OnGameEnded -= onEnded;
		}
		Assert.True(ended);
		Assert.False(GameController.getInstance().isGameActive);
		Assert.False(NetworkServer.active);
		Assert.True(GameObject.Find("MenuCanvas/MainPanel").activeSelf);
		// The bale object is gone only one frame later; the fields' bale list is already empty.
		Engine.RunFrame();
		Assert.Null(Object.FindObjectOfType<Bale>());
		Assert.Empty(Fields.GetInstance().bales);
	}

	[Fact]
	public void SlotsAreCreatedListedAndRemoved()
	{
		GameSlots slots = GameController.getInstance().gameSlots;
		Assert.Same(slots, UIMenu.GetInstance().slots);
		GameSlots.GameSlot first = slots.CreateSlot();
		GameSlots.GameSlot second = slots.CreateSlot();
		// Visible numbers count from 1 in creation order, and a new slot starts with 10000 coins
		// and a save time.
		Assert.Equal(new[] { 1, 2 }, new[] { first.visibleSlotNumber, second.visibleSlotNumber });
		Assert.Equal(10000, second.coins);
		Assert.NotEqual(string.Empty, second.saveTime);

		slots.RemoveSlot(first);
		Assert.Equal(new[] { second.slotNumber }, new GameSlots().currentSlots.Select(s => s.slotNumber));
		// After the first slot is removed, the next slot created takes visible number 1 again.
		Assert.Equal(1, slots.CreateSlot().visibleSlotNumber);
	}

	[Fact]
	public void SlotGoesToTheCloudAndComesBackAsANewLocalSlot()
	{
		GameSlots.GameSlot slot = StartNewGame();
		MGPaymentSystem.getInstance().addCoins(-3000);
		World.silo.GetProduct(World.wheat).amount = 1200;
		World.wheatTrade.AddLevel();
		GameController.getInstance().GetDefault().SaveGame();
		// Slot number 7 is chosen for the cloud copy. The slot is saved first, so the copy holds
		// the changed coins, wheat and trade upgrade.
		GameController.getInstance().GetDefault().TransferSlotToCloud(slot.slotNumber, 7);
		Assert.Contains(new GameSlots().currentCloudSlots, s => s.slotNumber == 7);
		GameController.getInstance().Disconnect(true);

		// -1 makes the copy come back as a new local slot, which is the last one listed and has a
		// number different from the original.
		GameController.getInstance().GetDefault().TransferSlotFromCloud(7, -1);
		GameSlots.GameSlot copy = UIMenu.GetInstance().slots.currentSlots.Last();
		Assert.NotEqual(slot.slotNumber, copy.slotNumber);
		Restart(copy.slotNumber);
		// 10000 - 3000 = 7000, and the wheat trade upgrade is still active after the round trip.
		Assert.Equal(7000, MGPaymentSystem.getInstance().getCoins());
		Assert.Equal(1200, World.silo.GetProduct(World.wheat).amount);
		Assert.Single(VehiclesManager.GetInstance().vehicles);
		Assert.True(World.wheatTrade.IsActive());
	}
}
