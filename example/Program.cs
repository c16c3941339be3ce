using System;
using System.Collections.Generic;
using UnityEngine;

// The host's part: `dotnet run --project example -- <scene>` builds the scene as its Unity scene file would,
// runs frames, clicks what a player clicks and prints what the game shows.
public static class Program
{
	public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>
	{
		{ "reels", ReelsScene.Run },
		{ "slot", SlotScene.Run },
		{ "pieces", PiecesScene.Run },
		{ "simplewheel", SimpleWheelScene.Run },
		{ "pickcontrol", PickControlScene.Run },
		{ "threepick", ThreePickScene.Run },
		{ "pyramid", PyramidScene.Run },
		{ "pick", PickScene.Run },
		{ "wheel", WheelScene.Run },
		{ "menu", MenuScene.Run },
		{ "freespins", FreeSpinsScene.Run },
	};

	public static int Main(string[] args)
	{
		if (args.Length != 1 || !Scenes.ContainsKey(args[0]))
		{
			Console.WriteLine("usage: dotnet run --project example -- <scene>");
			Console.WriteLine("scenes: " + string.Join(", ", Scenes.Keys));
			return 2;
		}
		Scenes[args[0]]();
		return Host.Errors.Count == 0 ? 0 : 1;
	}
}
