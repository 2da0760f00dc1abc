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
	// of that tenth of a second's steering. With aim2, player 2 (pad 1, on the D-pad) is steered too.
	public string Drive(float seconds, string player, Func<string, float> aim = null, Func<string, bool> done = null, Func<string, string> act = null,
		Func<string, float> aim2 = null)
	{
		var steered = new[] { (player, aim ?? (v => 0f), ""), ("P2", aim2, "pad 1 ") }.Where(s => s.Item2 != null).ToArray();
		float[] last = { float.NaN, float.NaN };
		string view = "";
		for (int step = 0; step < seconds * 10; step++)
		{
			view = Send("race");
			if (view.Contains(", Results,") || (done != null && done(view)))
				return view;
			// Each steered car taps its key for longer the further it is from its lane and the faster it drifts.
			StringBuilder keys = new StringBuilder();
			var taps = new (string key, int frames)[steered.Length];
			for (int i = 0; i < steered.Length; i++)
			{
				Match m = Regex.Match(view, "  " + steered[i].Item1 + @" .* lane (-?\d+\.\d)");
				if (!m.Success) continue;
				float lane = F(m.Groups[1].Value);
				float drift = float.IsNaN(last[i]) ? 0f : (lane - last[i]) / 0.1f;
				last[i] = lane;
				float off = lane - steered[i].Item2(view) + 0.2f * drift;
				taps[i] = (steered[i].Item3 + (off > 0 ? (i == 0 ? "RightArrow" : "DPadRight") : (i == 0 ? "LeftArrow" : "DPadLeft")), Math.Min(6, (int)Math.Round(Math.Abs(off))));
				if (taps[i].frames > 0) keys.Append(Hold(taps[i].key, "hold"));
			}
			for (int frame = 1; frame <= 6; frame++)
			{
				keys.Append("frames 1\n");
				foreach (var tap in taps.Where(t => t.frames == frame)) keys.Append(Hold(tap.key, "release"));
			}
			Send(act?.Invoke(view) ?? keys.ToString());
		}
		return view;
	}

	// "hold KEY" for a key, "pad 1 hold CONTROL" for a pad's control.
	static string Hold(string key, string how) => key.StartsWith("pad ") ? key.Insert(6, how + " ") + "\n" : how + " " + key + "\n";

	public void Dispose()
	{
		host.StandardInput.WriteLine("quit");
		host.StandardInput.Close();
		host.StandardOutput.ReadToEnd();
		host.WaitForExit();
	}
}
