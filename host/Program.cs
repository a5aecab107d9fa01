using System;
using System.IO;
using UnityEngine;

// The start: builds the world, starts a new slot (or continues the slot named on the command line),
// plays past the first autosave and prints what a player would see.
public static class Program
{
	public static void Main(string[] args)
	{
		World.Build();
		GameSlots slots = GameController.getInstance().gameSlots;
		GameSlots.GameSlot slot = args.Length > 0 ? slots.currentSlots.Find(s => s.slotNumber == int.Parse(args[0])) : World.NewSlot();
		if (slot == null) {
			Console.WriteLine("No slot " + args[0]);
			return;
		}
		World.Play(slot);
		Engine.RunSeconds(125f);
		Console.Write(World.Report());
		GameController.getInstance().Disconnect(true);
		Engine.Quit();
	}
}
