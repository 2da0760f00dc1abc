// The save, the cheat menu, the options, the languages and the music through the host (a fresh process per run;
// one PlayerPrefs file for two runs is a restart), and the save rules they rest on.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SettingsJobTests
{
	// The dev panel (Back + left stick button: Tab held, S pressed) and its cheat menu.
	const string CheatMenu = HostRun.DevPanel + "click CheatMenuButton\n";
	// From the main menu to a race: the story, one keyboard player joins and is ready, the garage, an event.
	static readonly string ToARace = HostRun.Menu("RaceScreen", "MainMenuScreen");



	// The GameSave the game left in its PlayerPrefs file (Base64 of the BinaryFormatter bytes).
	static SaveManager.GameSave SavedGame(string file) => SaveManager.ByteArrayToSaveFile(Convert.FromBase64String((string)HostRun.Prefs(file)["GameSave"]));

	static string[] Cars(SaveManager.CCSave cc) => Enumerable.Range(0, cc.NumCars).Select(i => cc.GetCar(i).id).ToArray();
	static string[] Upgrades(SaveManager.CCSave cc) => Enumerable.Range(0, cc.NumUpgrades).Select(cc.GetUpgrade).ToArray();
	static string[] Cups(SaveManager.CCSave cc) => Enumerable.Range(0, cc.NumCups).Select(cc.GetCup).ToArray();

	// A car unlocked and a part picked in one run are in the save the next start loads, and in its cloud
	// copy; the save's local and cloud choice buttons load their copy.
	[Fact]
	public void ProgressOfOneRunIsThereAfterARestart()
	{
		string prefs = HostRun.NewPrefsFile();
		string first = HostRun.Run("frames 125\n" + CheatMenu + "click UpgradesMenuButton\nclick CC50\nclick MorrisEngine_1\n"
			+ "click CarsMenuButton\nclick Jaguar\n" + HostRun.DevPanel + "press Return\nclick UpgradesButton\nclick Engines\nclick 1\n"
			+ "screen\n", prefs);
		Assert.Contains("ItemName: Engine Mk2", first);
		// The cloud copy is kept with the platform's storage (beside the prefs), for the next start.
		Assert.Equal((string)HostRun.Prefs(prefs)["GameSave"], File.ReadAllText(Path.Combine(Path.ChangeExtension(prefs, ".cloud"), "GameSave")));

		string second = HostRun.Run("frames 125\n" + CheatMenu + "click GoWithCloudSaveButton\nclick GoWithLocalSaveButton\n"
			+ "click CarsMenuButton\nclick CC50\nscreen\n", prefs);

		Assert.Contains("[x] Jaguar", second);
		Assert.DoesNotContain("Exception", first + second);
		SaveManager.CCSave cc50 = SavedGame(prefs).cc50;
		Assert.Equal(new[] { "Morris1", "Jaguar" }, Cars(cc50));
		Assert.Contains("MorrisEngine_1", Upgrades(cc50));
		Assert.Equal("MorrisEngine_1", cc50.GetCar(0).selectedEngine);
		Assert.Equal(new[] { "Morris1" }, Cars(SavedGame(prefs).cc100));
	}

	// A legacy profile (SaveSlot1) found at the first start goes into the 50 and 100 classes, its
	// car ids mapped to the upgrade names (Racer_Space -> SpaceRacer...), and is then removed.
	[Fact]
	public void LegacyProfileIsConvertedIntoTheFiftyAndHundredClasses()
	{
		string prefs = HostRun.NewPrefsFile();
		JArray upgrades = new JArray(Enumerable.Range(0, 8).Select(i => new JObject { ["chassis"] = 0, ["engine"] = 0, ["wheels"] = 0 }));
		upgrades[5] = new JObject { ["chassis"] = 2, ["engine"] = 3, ["wheels"] = 1 };   // gCarList[5] is Racer_Space
		JObject legacy = new JObject { ["mCarsUnlocked"] = new JArray("Morris1", "Racer_Space"), ["mRacesUnlocked"] = new JArray("Sports"), ["carUpgrades"] = upgrades,
			["mEventStates"] = new JObject { ["c"] = new JArray() } };
		File.WriteAllText(prefs, new JObject { ["SaveSlot1"] = legacy.ToString() }.ToString());

		string output = HostRun.Run("frames 125\n", prefs);

		Assert.DoesNotContain("Exception", output);
		SaveManager.GameSave save = SavedGame(prefs);
		foreach (SaveManager.CCSave cc in new[] { save.cc50, save.cc100 })
		{
			Assert.Equal(new[] { "Morris1", "Racer_Space" }, Cars(cc));
			Assert.Equal(new[] { "Sports" }, Cups(cc));
			Assert.Subset(Upgrades(cc).ToHashSet(), new[] { "SpaceRacerChassis_1", "SpaceRacerEngine_2", "SpaceRacerWheels_0" }.ToHashSet());
		}
		Assert.Equal(new[] { "Morris1" }, Cars(save.cc150));
		Assert.Empty(Cups(save.cc150));
		Assert.Null(HostRun.Prefs(prefs)["SaveSlot1"]);
	}

	// Runs a test of the engine in this process on a PlayerPrefs file of its own, removed after it.
	static void InOwnPrefs(Action test)
	{
		string old = EngineHost.PlayerPrefsFile;
		EngineHost.PlayerPrefsFile = HostRun.NewPrefsFile();
		EngineHost.Reset();
		try
		{
			test();
		}
		finally
		{
			File.Delete(EngineHost.PlayerPrefsFile);
			EngineHost.PlayerPrefsFile = old;
			EngineHost.Reset();
		}
	}

	// The part picks of players 2-4 go to their own setup; each pick keeps the ones before it, and a
	// setup made for one car is not laid over another car.
	[Fact]
	public void LocalPlayersKeepTheirOwnPartsForTheirCar()
	{
		InOwnPrefs(() =>
		{
			SaveManager.CCSave save = new SaveManager.CCSave();
			foreach (string id in new[] { "MorrisEngine_0", "MorrisEngine_1", "MorrisWheels_0", "MorrisWheels_1", "JaguarEngine_0" })
				save.AddUpgrade(id);
			save.AddCar(0, "Morris1");
			save.AddCar(0, "Jaguar");
			save.SetCarUpgrade(0, "Morris1", "MorrisEngine_0", "Engines");
			save.SetCarUpgrade(0, "Morris1", "MorrisWheels_0", "Wheels");

			save.SetCarUpgrade(1, "Morris1", "MorrisEngine_1", "Engines");
			save.SetCarUpgrade(1, "Morris1", "MorrisWheels_1", "Wheels");

			string[] player2 = save.GetSelectedUpgrades(1, "Morris1");
			Assert.Equal(new[] { "MorrisEngine_1", "MorrisWheels_1" }, new[] { player2[1], player2[2] });
			string[] player1 = save.GetSelectedUpgrades(0, "Morris1");
			Assert.Equal(new[] { "MorrisEngine_0", "MorrisWheels_0" }, new[] { player1[1], player1[2] });
			Assert.Equal("JaguarEngine_0", save.GetSelectedUpgrades(1, "Jaguar")[1]);
		});
	}

	// A deleted profile takes its event progress with it: the new profile starts the events afresh, and
	// so does its save.
	[Fact]
	public void DeletingTheProfileStartsTheEventsAfresh()
	{
		InOwnPrefs(() =>
		{
			GameObject global = new GameObject("Global");
			global.SetActive(false);
			Main.mGlobal = global.AddComponent<mbGlobal>();
			Main.mGlobal.uiMainMenu = global.AddComponent<UIMainMenu>();
			Main.mGlobal.uiMainMenu.mGarage = global.AddComponent<mbGarage>();
			Main.mGlobal.uiMainMenu.mGarage.availableColours = new[] { Color.red, Color.blue };
			RaceEvent.LoadProfileData(new RaceEvent.statesContainer { c = new RaceEvent.tEventState[0] });
			RaceEvent.gEventState[1].numPlays = 2;

			cPlayerProfile.DeleteProfile();
			cPlayerProfile.SaveProfile();

			Assert.All(RaceEvent.gEventState, e => Assert.Equal(0, e.numPlays));
			Assert.DoesNotContain("\"numPlays\":2", PlayerPrefs.GetString("SaveSlot1"));
		});
	}

	// The cheat menu's cc buttons set the level and the toggles show that level's part of the save; a toggle adds
	// to it or removes from it.
	[Fact]
	public void CheatTogglesEditTheSaveOfTheChosenCcLevel()
	{
		string prefs = HostRun.NewPrefsFile();
		string output = HostRun.Run("frames 125\n" + CheatMenu + "click CarsMenuButton\nclick CC100\nclick Jaguar\nclick Racer\nclick CC50\nscreen\n"
			+ "click CC100\nscreen\nclick Racer\nclick CupsMenuButton\nclick CC150\nclick Sports\nclick UpgradesMenuButton\nclick CC150\n"
			+ "click MorrisWheels_1\nscreen\n", prefs);

		string[] screens = output.Split("> screen");
		Assert.Contains("[ ] Jaguar", screens[1]);
		Assert.Contains("[x] Jaguar", screens[2]);
		Assert.Contains("[x] Racer", screens[2]);
		Assert.Contains("[x] MorrisEngine_0", screens[3]);
		Assert.Contains("[ ] MorrisEngine_1", screens[3]);
		Assert.DoesNotContain("Exception", output);
		SaveManager.GameSave save = SavedGame(prefs);
		Assert.Equal(new[] { "Morris1" }, Cars(save.cc50));
		Assert.Equal(new[] { "Morris1", "Jaguar" }, Cars(save.cc100));
		Assert.Equal(new[] { "Sports" }, Cups(save.cc150));
		Assert.Contains("MorrisWheels_1", Upgrades(save.cc150));
		Assert.DoesNotContain("MorrisWheels_1", Upgrades(save.cc50));
		Assert.Empty(Cups(save.cc100));
	}

	// Options: graphics rows with up/down (Down from Back wraps to the minimap row), apply (in force after a
	// restart: quality and minimap), panels with A/S and the bumpers, an audio slider (mixer and PlayerPrefs,
	// in force after a restart), the controls panel's Back, and Back to the pause screen during a race.
	[Fact]
	public void OptionsApplyAndAreInForceAfterARestart()
	{
		string prefs = HostRun.NewPrefsFile();
		string first = HostRun.Run("frames 125\npad 1 DPadUp\npress Return\nclick OptionsButton\nframes 2\npress DownArrow\npress LeftArrow\n"
			+ "press LeftArrow\npress DownArrow\npress DownArrow\npress DownArrow\npress DownArrow\npress LeftArrow\npress UpArrow\npress UpArrow\n"
			+ "press Return\npress A\nframes 30\npress Return\npress LeftArrow\nscreen\nsettings\npress V\npress S\npress A\nscreen\npress S\n"
			+ "frames 60\nscreen\npress Return\nscreen\n", prefs);

		string[] screens = first.Split("> screen");
		Assert.Contains("selected: MasterVolumeSlider", screens[1]);
		Assert.Contains("MasterVolumeSlider = 0.90", screens[1]);
		Assert.Contains("PressXToConfirm: PRESS X TO CONFIRM", screens[1]);
		Assert.Contains("mixer: masterVolume 0.90", screens[1]);
		// With a pad plugged in beside the keyboard, A still moves one panel (controls -> graphics).
		Assert.Contains("selected: Quality", screens[2]);
		Assert.Contains("selected: ControlsBackButton", screens[3]);
		Assert.Contains("KeyReverse: Reverse", screens[3]);
		Assert.Contains("screens: MainMenuScreen", screens[4]);

		// After the restart, and Back from the options opened on the pause screen of a race.
		string back = "press DownArrow\npress DownArrow\npress DownArrow\npress DownArrow\npress Return\n";
		string second = HostRun.Run("frames 125\nstate\npress Return\nclick OptionsButton\nframes 2\nscreen\nsettings\n" + back + ToARace
			+ "press Escape\nclick OptionsButton\nframes 2\n" + back + "screen\n", prefs);

		screens = second.Split("> screen");
		Assert.Contains("quality 1:", second);
		Assert.Contains("Title: MINIMAP\n  Value: OFF", screens[1]);
		Assert.Contains("Title: Quality\n  Value: 1", screens[1]);
		Assert.Contains("mixer: masterVolume 0.90", screens[1]);
		Assert.Contains("screens: EscapeScreen", screens[2]);
		Assert.DoesNotContain("Exception", first + second);
	}

	// The labels come from the language tables (unescaped); the dropdown lists the languages by name, on the
	// current one; the language list scrolls to the item selected; choosing the other language changes the labels
	// at once, on the open screen and the others.
	[Fact]
	public void ChoosingTheOtherLanguageChangesTheLabelsAtOnce()
	{
		string output = HostRun.Run("frames 125\npress Return\nscreen\nclick OptionsButton\nscreen\nclick LanguageButton\nframes 60\nscreen\nsettings\n"
			+ "press DownArrow\nsettings\nclick Language_DE\nscreen\npress C\nscreen\n");

		string[] screens = output.Split("> screen");
		Assert.Contains("RaceButtonLabel: Race", screens[1]);
		Assert.Contains("Title: Show racers' names", screens[2]);   // stored as &apos; in the table
		Assert.Contains("LanguageDropdownLabel: English\n", screens[3]);
		string[] scrolled = output.Split('\n').Where(l => l.StartsWith("language list: y ")).ToArray();
		Assert.Equal(2, scrolled.Length);
		Assert.True(float.Parse(scrolled[1].Substring(17), System.Globalization.CultureInfo.InvariantCulture)
			> float.Parse(scrolled[0].Substring(17), System.Globalization.CultureInfo.InvariantCulture));
		Assert.Contains("Title: Sprache", screens[4]);
		Assert.Contains("LanguageBackButtonLabel: Zurück", screens[4]);
		Assert.Contains("RaceButtonLabel: Rennen", screens[5]);
		Assert.DoesNotContain("Exception", output);
	}

	// The attract music plays behind the menus, with a select sound as an element is selected; a race
	// start fades it out and the race music starts after its delay; a race quit before that delay goes back to the
	// attract music, which its race music does not replace.
	[Fact]
	public void MusicFollowsTheMenusAndTheRace()
	{
		string output = HostRun.Run("frames 125\nsettings\npress Return\n" + ToARace + "settings\nseconds 3\nsettings\nseconds 3\nsettings\n"
			+ "press Escape\nclick Quit\npress Return\n" + ToARace + "seconds 1\npress Escape\nclick Quit\nseconds 6\nsettings\n");

		string[] music = output.Split('\n').Where(l => l.StartsWith("music: ")).ToArray();
		Assert.Equal("music: AttractMusic, playing, volume 1.00", music[0]);
		Assert.Contains("playing: StartButton", output);
		Assert.Matches("^music: AttractMusic, playing, volume 0\\.[1-9][0-9]$", music[1]);
		Assert.Matches("^music: AttractMusic, playing, volume -?0\\.00$", music[2]);
		Assert.Matches("^music: GameMusic[0-9], playing, volume 1\\.00$", music[3]);
		Assert.Equal(3, output.Split("racers, 1 humans").Length);
		Assert.Equal("music: AttractMusic, playing, volume 1.00", music[4]);
		Assert.DoesNotContain("Exception", output);
	}
}
