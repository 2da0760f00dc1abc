using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class BootTests
{
	// The start: the Loader waits 120 frames and loads GameScene, the start-up runs with no
	// exception, the attract screen shows with the attract race running behind it (the cars have left the
	// grid) under the director camera, which cuts to other subjects, and Return (the pad's Action1) goes on to
	// the main menu; back on the attract screen, a click on the start button does too (the click reaches the
	// button as a mouse would).
	[Fact]
	public void BootsToTheAttractScreenWithItsRaceAndAKeyOpensTheMainMenu()
	{
		string output = HostRun.Run("frames 119\nscreen\nframes 2\nscreen\nseconds 5\nrace\nseconds 10\nrace\npress Return\nscreen\npress C\nclick StartButton\nscreen\n");

		string[] parts = output.Split("> screen");
		Assert.Contains("screens: \n", parts[1]);
		Assert.Contains("[scene GameScene loaded at frame 120]", parts[1]);
		Assert.Contains("screens: AttractScreen", parts[2]);
		string race = parts[2].Substring(parts[2].IndexOf("> race"));
		Assert.Contains("race: attract Banger race 0, MENU", race);
		Assert.Contains("0 humans", race);
		float[] track = Regex.Matches(race, @"track (\d+\.\d+)").Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
		Assert.True(track.Length >= 4 && track.All(t => t > 0f), race);
		string[] films = Regex.Matches(race, @"\(director: films ([^)]*)\)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(2, films.Length);
		Assert.NotEqual(films[0], films[1]);
		Assert.Contains("screens: MainMenuScreen", parts[3]);
		Assert.Contains("screens: MainMenuScreen", parts[4]);
		Assert.DoesNotContain("Exception", output);
		Assert.DoesNotContain("Error:", output);
	}
}
