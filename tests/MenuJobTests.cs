// The menus through the host, each run from the start on typed keys, clicks and pads: the steps back through
// the menu, players joining on the keyboard and pads, both garages and the event tickets.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

[Collection("Engine")]
public class MenuJobTests
{
	// Attract -> main menu -> the career story -> car select.
	static readonly string ToCarSelect = HostRun.Menu("CarSelectScreen");

	// A PlayerPrefs file holding an earlier profile (SaveSlot1): Morris and Jaguar unlocked, Morris's
	// engine at the given tier.
	static string ProfileWithEngineTier(int tier)
	{
		string prefs = HostRun.NewPrefsFile();
		JObject profile = new JObject { ["mCarsUnlocked"] = new JArray("Morris1", "Jaguar"),
			["carUpgrades"] = new JArray(new JObject { ["engine"] = tier }), ["mEventStates"] = new JObject { ["c"] = new JArray() } };
		File.WriteAllText(prefs, new JObject { ["SaveSlot1"] = profile.ToString() }.ToString());
		return prefs;
	}



	static string[] Screens(string output) => output.Split('\n').Where(l => l.StartsWith("screens:")).Select(l => l.Substring(8).Trim()).ToArray();

	// Back (C, the pad's Action2) from the main menu, from car select with nobody joined (to the story,
	// then the main menu), from the events (to the pre-race garage) and from the pre-race garage (to car select,
	// the players cleared; the screens after car select left the history, so Back goes on to the story). The
	// keyboard player joins and must be ready before the garage.
	[Fact]
	public void BackReturnsAScreenFromEachStep()
	{
		string output = HostRun.Run(HostRun.Menu("MainMenuScreen") + "press C\nscreen\n" + HostRun.Menu("CarSelectScreen", "AttractScreen")
			+ "press C\nscreen\npress C\nscreen\n" + HostRun.Menu("CarSelectScreen", "MainMenuScreen") + "press Return\npress Return\nscreen\n"
			+ "press Space\npress Return\nframes 20\npress Return\nframes 5\npress C\nframes 20\nscreen\npress C\nscreen\npress C\nscreen\n");

		Assert.Equal(new[] { "AttractScreen", "DialogueScreen", "MainMenuScreen", "CarSelectScreen", "GarageScreen", "CarSelectScreen", "DialogueScreen" },
			Screens(output));
		string[] screens = output.Split("> screen");
		Assert.Contains("P1Car: Morris", screens[4]);
		Assert.Contains("WarningText:", screens[4]);
		Assert.Equal(4, screens[6].Split("Press to join").Length - 1);
		Assert.DoesNotContain("Exception", output);
	}

	// The pre-race turns: the keyboard and three pads join; a pad's Back clears everyone; they join
	// again, one pad picks the Jaguar, all get ready; the garage takes each player in turn, then events, and
	// the race starts split four ways.
	[Fact]
	public void FourPlayersJoinOnTheKeyboardAndPadsAndEachPicksACar()
	{
		string output = HostRun.Run(ToCarSelect + "press Return\npad 1 Action1\npad 2 Action1\npad 3 Action1\nscreen\npad 2 Action2\nscreen\n"
			+ "pad 1 Action1\npad 1 DPadRight\npress Return\npad 2 Action1\npad 3 Action1\n"
			+ "pad 1 Action4\npress Space\npad 2 Action4\npad 3 Action4\nscreen\npress Return\nframes 20\nscreen\n"
			+ "press Return\nframes 2\nscreen\npress Return\nframes 2\npress Return\nframes 2\npress Return\nframes 30\nscreen\npress Return\nframes 2\nscreen\nstate\n",
			ProfileWithEngineTier(0));

		string[] screens = output.Split("> screen");
		Assert.Contains("P4Car: Morris", screens[1]);
		Assert.Equal(4, screens[2].Split("Press to join").Length - 1);
		Assert.Contains("P1Car: Jaguar", screens[3]);
		Assert.Equal(4, screens[3].Split("ReadyText: Ready").Length - 1);
		Assert.Contains("PlayerChanging: P1", screens[4]);
		Assert.Contains("CarName: Jaguar", screens[4]);
		Assert.Contains("PlayerChanging: P2", screens[5]);
		Assert.Contains("CarName: Morris", screens[5]);
		Assert.Equal(new[] { "CarSelectScreen", "CarSelectScreen", "CarSelectScreen", "GarageScreen", "GarageScreen", "EventsScreen", "RaceScreen" }, Screens(output));
		// The race splits the screen four ways: each player's chase camera is on.
		Assert.Equal(new[] { "Player1Cam", "Player2Cam", "Player3Cam", "Player4Cam" },
			output.Split("> state").Last().Split('\n').Where(l => l.Contains(": fov")).Select(l => l.Substring(0, l.IndexOf(':'))));
		Assert.DoesNotContain("Exception", output);
	}

	// The garage from the main menu: a locked car shows the padlock and no Apply; Morris's second engine
	// (owned at tier 1) shows the new upgrade badge and a better class; the third (not owned) is refused;
	// Apply with the second engine and another colour saves the profile.
	[Fact]
	public void GarageShowsOwnedAndLockedTiersAndApplySavesTheProfile()
	{
		string prefs = ProfileWithEngineTier(1);
		string output = HostRun.Run(HostRun.Menu("MainMenuScreen") + "click GarageButton\nframes 2\npress RightArrow\nscreen\npress LeftArrow\nscreen\n"
			+ "press DownArrow\npress RightArrow\npress DownArrow\npress RightArrow\nscreen\n"
			+ "press RightArrow\npress DownArrow\npress DownArrow\npress DownArrow\npress Return\nscreen\n"
			+ "press UpArrow\npress UpArrow\npress UpArrow\npress LeftArrow\npress DownArrow\npress DownArrow\npress DownArrow\npress Return\nscreen\n", prefs);

		string[] screens = output.Split("> screen");
		Assert.Contains("CarName: Space Morris", screens[1]);
		Assert.Contains("PadlockText: LOCKED", screens[1]);
		Assert.DoesNotContain("ApplyButtonLabel", screens[1]);
		Assert.Contains("ClassText: Class: G", screens[2]);
		Assert.DoesNotContain("LOCKED", screens[2]);
		Assert.Contains("EngineName: Engine 2", screens[3]);
		Assert.Contains("NewText: NEW", screens[3]);
		Assert.Contains("ClassText: Class: F", screens[3]);
		Assert.Contains("EngineName: Engine 3", screens[4]);
		Assert.Contains("InfoText: Not unlocked yet", screens[4]);
		Assert.Contains("InfoText: Profile saved", screens[5]);
		JObject saved = (JObject)JObject.Parse((string)HostRun.Prefs(prefs)["SaveSlot1"])["carUpgrades"][0];
		Assert.Equal(1, (int)saved["selectedEngine"]);
		Assert.Equal(1, (int)saved["selectedColour"]);
		Assert.DoesNotContain("Exception", output);
	}

	// The upgrade garage shows the tabs of the parts Morris owns; the arrow keys move the cursor over the
	// two engines and stop at the grid's filled edge; the pick is in the save and there again when the garage
	// reopens. In the pre-race setup the second player (a pad) starts from the first one's parts and keeps its
	// own pick in MultiplayerSetup_1.
	[Fact]
	public void UpgradeGarageKeepsEachPlayersPicks()
	{
		string prefs = ProfileWithEngineTier(2);
		string output = HostRun.Run(HostRun.Menu("MainMenuScreen") + "click UpgradesButton\nframes 3\nscreen\nclick Engines\nscreen\n"
			+ "press RightArrow\npress RightArrow\npress DownArrow\nscreen\nclick UpgradeBackButton\nclick UpgradesButton\nframes 3\nclick Engines\nscreen\n"
			+ "click UpgradeBackButton\n" + HostRun.Menu("CarSelectScreen", "MainMenuScreen")
			+ "press Return\npad 1 Action1\npad 1 Action4\npress Space\npress Return\nframes 5\nscreen\nclick DoneButton\nclick Engines\nscreen\n"
			+ "press LeftArrow\nclick DoneButton\nframes 3\nscreen\n", prefs);

		string[] screens = output.Split("> screen");
		Assert.Contains("ChassisLabel: Chassis", screens[1]);
		Assert.Contains("WheelsLabel: Wheels", screens[1]);
		Assert.DoesNotContain("GearboxLabel", screens[1]);
		Assert.Contains("Title: Chassis", screens[1]);
		Assert.Contains("ItemName: Engine Mk1", screens[2]);
		Assert.Contains("ItemName: Engine Mk2", screens[3]);
		Assert.Contains("ItemName: Engine Mk2", screens[4]);
		Assert.Contains("DoneButtonLabel: Next", screens[5]);
		Assert.Contains("ItemName: Engine Mk2", screens[6]);
		Assert.StartsWith("screens: EventsScreen", screens[7].Trim());
		SaveManager.GameSave save = SaveManager.ByteArrayToSaveFile(Convert.FromBase64String((string)HostRun.Prefs(prefs)["GameSave"]));
		Assert.Equal("MorrisEngine_1", save.cc50.GetCar(0).selectedEngine);
		JObject second = JObject.Parse((string)HostRun.Prefs(prefs)["MultiplayerSetup_1"]);
		Assert.Equal("Morris1", (string)second["selectedCar"]);
		Assert.Equal("MorrisEngine_0", (string)second["selectedEngine"]);
		Assert.DoesNotContain("Exception", output);
	}

	// After a start that went as far as the events (the pre-race garage saved the profile, with no event
	// chosen yet): a ticket per event with its name, a locked ticket for each of the two locked events, which the
	// selection does not reach; the info text following left and right; submit on the second ticket starts the
	// Sports race, and the events screen opens on it next time, with no tickets left over from the first time.
	[Fact]
	public void EventTicketsChooseTheRace()
	{
		string ToEvents = HostRun.Menu("EventsScreen", "CarSelectScreen") + "frames 25\n", prefs = HostRun.NewPrefsFile();
		HostRun.Run(ToCarSelect + ToEvents, prefs);
		string output = HostRun.Run(ToCarSelect + ToEvents + "screen\n" + string.Concat(Enumerable.Repeat("press RightArrow\n", 11)) + "frames 30\nscreen\n"
			+ string.Concat(Enumerable.Repeat("press LeftArrow\n", 9)) + "screen\npress Return\nframes 2\nscreen\n"
			+ "press Escape\nclick QuitButton\n" + HostRun.Menu("CarSelectScreen", "AttractScreen") + ToEvents + "screen\n", prefs);

		string[] screens = output.Split("> screen");
		Assert.Contains("Name: Banger Cup", screens[1]);
		Assert.Contains("Name: Sports Cup", screens[1]);
		Assert.DoesNotContain("LOCKED", screens[1]);
		Assert.Contains("EventInfo: A taste of the weapons", screens[2]);
		Assert.Contains("Name: Weapons Demo", screens[2]);
		Assert.DoesNotContain("Crazy Stock", screens[2]);
		Assert.Equal(2, screens[2].Split("Text: LOCKED").Length - 1);
		Assert.Contains("EventInfo: A faster tiger", screens[3]);
		Assert.StartsWith("screens: RaceScreen", screens[4].Trim());
		Assert.Contains("Build Events, look for Sports", output);
		Assert.Contains("EventInfo: A faster tiger", screens[5]);
		Assert.DoesNotContain("LOCKED", screens[5]);
		Assert.DoesNotContain("Exception", output);
	}
}
