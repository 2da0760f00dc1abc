using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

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

/// The host in a fresh process, fed a few commands at a time and read back.
public sealed class Player : IDisposable
{
	readonly Process host;
	public readonly StringBuilder Log = new StringBuilder();

	public Player() { host = HostRun.Start(); }

	// Runs the commands, then reads what they printed (up to the answer to an unknown command).
	public string Send(string commands)
	{
		host.StandardInput.Write(commands + "\nsync\n");
		host.StandardInput.Flush();
		StringBuilder output = new StringBuilder();
		string line;
		while ((line = host.StandardOutput.ReadLine()) != null && line != "unknown command: sync")
			output.AppendLine(line);
		Log.Append(output);
		return output.ToString();
	}

	// The lane of the nearest pickup of those kinds (a regex) ahead of player 1 in the race print; else the middle.
	public static Func<string, float> AimAt(string kinds) => view => Regex.Matches(view, "(" + kinds + @") ahead (\d+\.\d) lane (-?\d+\.\d)")
		.Select(m => (ahead: F(m.Groups[2].Value), lane: F(m.Groups[3].Value))).Where(p => p.ahead > 3f).OrderBy(p => p.ahead).Select(p => p.lane).FirstOrDefault();

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// A racer of the race print, in its order (humans first): its name, track position (0..1 along the road laid),
	// lane, speed and what shows on it.
	public record Racer(int Index, string Name, float Track, float Lane, float Speed, bool Dead, string Flags);

	public static Racer[] Racers(string view) => Regex.Matches(view, @"^  (.+?) \S+ at \(.*\) speed (\d+\.\d) track (\d\.\d+)( dead)? lane (-?\d+\.\d|NaN) place \d+(.*)$", RegexOptions.Multiline)
		.Select((m, i) => new Racer(i, m.Groups[1].Value, F(m.Groups[3].Value), F(m.Groups[5].Value), F(m.Groups[2].Value), m.Groups[4].Success, m.Groups[6].Value.TrimEnd())).ToArray();

	// Steers the player's car towards the lane that aim reads from the race print (the middle of the road
	// without one) until the race is over, or until done holds for the print, or the time is up; returns the
	// last print. Where act gives commands for a print (a weapon fired, the throttle let go), they run instead
	// of that tenth of a second's steering.
	public string Drive(float seconds, string player, Func<string, float> aim = null, Func<string, bool> done = null, Func<string, string> act = null)
	{
		float last = float.NaN;
		string view = "";
		for (int step = 0; step < seconds * 10; step++)
		{
			view = Send("race");
			if (view.Contains(", Results,") || (done != null && done(view)))
				return view;
			Match m = Regex.Match(view, "  " + player + @" .* lane (-?\d+\.\d)");
			if (!m.Success)
			{
				Send("frames 6");
				continue;
			}
			float lane = F(m.Groups[1].Value);
			float drift = float.IsNaN(last) ? 0f : (lane - last) / 0.1f;
			last = lane;
			float off = lane - (aim != null ? aim(view) : 0f) + 0.2f * drift;
			int tap = Math.Min(6, (int)Math.Round(Math.Abs(off)));
			string key = off > 0 ? "RightArrow" : "LeftArrow";
			Send(act?.Invoke(view) ?? (tap > 0 ? "hold " + key + "\nframes " + tap + "\nrelease " + key + "\nframes " + (6 - tap) : "frames 6"));
		}
		return view;
	}

	public void Dispose()
	{
		host.StandardInput.WriteLine("quit");
		host.StandardInput.Close();
		host.StandardOutput.ReadToEnd();
		host.WaitForExit();
	}
}
