using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// Runs the host in a fresh process on a command script and returns what it printed (the game's static
/// state starts clean each time). A PlayerPrefs file kept between runs carries the saves over a restart.
public static class HostRun
{
	// The dev panel's pad shortcut (Back + left stick button) on the keyboard.
	public const string DevPanel = "hold Tab\npress S\nrelease Tab\n";

	// The menu path on keys, each step ending on its screen: the start, the main menu, the career story to car
	// select, the keyboard player joined (a second Return shows the ready warning) and ready and the pre-race
	// garage to the events screen, the first event.
	static readonly (string screen, string keys)[] menuPath =
	{
		("AttractScreen", "frames 135\n"),
		("MainMenuScreen", "press Return\n"),
		("CarSelectScreen", "press Return\nframes 3\npress Return\nframes 2\npress Return\nframes 3\n"),
		("EventsScreen", "press Return\npress Return\npress Space\npress Return\nframes 20\npress Return\nframes 5\n"),
		("RaceScreen", "press Return\nframes 10\n"),
	};

	/// The keys that walk the menu path from one of its screens (null: the host's start) to a later one.
	public static string Menu(string to, string from = null)
	{
		int first = from == null ? 0 : Array.FindIndex(menuPath, s => s.screen == from) + 1;
		return string.Concat(menuPath.Take(Array.FindIndex(menuPath, s => s.screen == to) + 1).Skip(first).Select(s => s.keys));
	}

	public static Newtonsoft.Json.Linq.JObject Prefs(string file) => Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));

	public static string NewPrefsFile() => Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

	/// Starts the host; with no script it takes its commands on standard input (its errors then go to the console).
	public static Process Start(string prefsFile = null, string scene = null, string script = null)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = script == null,
			RedirectStandardOutput = true,
			RedirectStandardError = script != null,
			UseShellExecute = false,
		};
		start.ArgumentList.Add(typeof(Program).Assembly.Location);
		start.ArgumentList.Add("--prefs");
		start.ArgumentList.Add(prefsFile ?? NewPrefsFile());
		if (scene != null)
		{
			start.ArgumentList.Add("--scene");
			start.ArgumentList.Add(scene);
		}
		if (script != null)
			start.ArgumentList.Add(script);
		return Process.Start(start);
	}

	public static string Run(string commands, string prefsFile = null, string scene = null)
	{
		string script = Path.GetTempFileName();
		File.WriteAllText(script, commands);
		using (Process p = Start(prefsFile, scene, script))
		{
			var error = p.StandardError.ReadToEndAsync();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			File.Delete(script);
			return output + error.Result;
		}
	}
}
