using System;
using System.Diagnostics;
using System.IO;

/// Runs the host in a fresh process on a command script and returns what it printed (the game's static
/// state starts clean each time). A PlayerPrefs file kept between runs carries the saves over a restart.
public static class HostRun
{
	public static Newtonsoft.Json.Linq.JObject Prefs(string file) => Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));

	public static string NewPrefsFile() => Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

	public static string Run(string commands, string prefsFile = null, string scene = null)
	{
		string script = Path.GetTempFileName();
		File.WriteAllText(script, commands);
		string host = typeof(Program).Assembly.Location;
		ProcessStartInfo start = new ProcessStartInfo("dotnet")
		{
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		start.ArgumentList.Add(host);
		start.ArgumentList.Add("--prefs");
		start.ArgumentList.Add(prefsFile ?? NewPrefsFile());
		if (scene != null)
		{
			start.ArgumentList.Add("--scene");
			start.ArgumentList.Add(scene);
		}
		start.ArgumentList.Add(script);
		using (Process p = Process.Start(start))
		{
			var error = p.StandardError.ReadToEndAsync();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			File.Delete(script);
			return output + error.Result;
		}
	}
}
