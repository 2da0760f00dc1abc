// The engine host's part: registers the scenes and prefabs the editor would have made, starts the first
// scene ("Loader") and runs the frame loop on typed commands (see Commands).
// Usage: host [--prefs FILE] [--scene NAME] [SCRIPT]   (commands from SCRIPT, or standard input)
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	// The project's layer table (Main's layer numbers).
	static readonly string[] layers = { "Roads", "Walls", "CarsGrounded", "CarsAirborne", "Ghost", "Pickup", "Minigun", "PacerPickups", "P1Text", "P2Text", "P3Text", "P4Text" };

	public static int Main(string[] args)
	{
		string script = null, scene = "Loader";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs" && i + 1 < args.Length) EngineHost.PlayerPrefsFile = args[++i];
			else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
			else script = args[i];
		}
		// The platform's remote storage (the cloud copy of the save, the workshop's files): a folder beside the prefs.
		Steamworks.SteamRemoteStorage.folder = Path.ChangeExtension(EngineHost.PlayerPrefsFile, ".cloud");
		for (int i = 0; i < layers.Length; i++) EngineHost.LayerNames[global::Main.gRoadsLayer + i] = layers[i];
		Scenes.Register();
		Prefabs.Register();
		EngineHost.LoadFirstScene(scene);
		using (TextReader input = script == null ? Console.In : new StreamReader(script))
			Commands.Run(input, Console.Out);
		return 0;
	}
}
