using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The graphics, dev panel, platform, eyeball talk and small tools jobs through the host (the "state" command
// prints what the screen print does not show), and the rules of PerformanceSetup, GUIManager, mbIntInputField
// and RealtimeReflection that a single run does not reach.
[Collection("Engine")]
public class ToolsJobTests
{
	public ToolsJobTests() { EngineHost.Reset(); }

	static string Between(string output, int n) => output.Split("> screen")[n];
	static string[] States(string output) => output.Split("> state").Skip(1).ToArray();

	// The dev panel: the pad shortcut (Back + left stick button: Tab held, S) opens the panel; FPS readouts; the cups
	// submenu opens and closes; the dropdown's second achievement unlocks on the platform; the slider caps
	// particles; the sun shafts and bloom toggles switch the cameras' effects.
	[Fact]
	public void DevPanelOpensWithTheShortcutAndItsControlsWork()
	{
		string output = HostRun.Run("frames 125\nscreen\n" + HostRun.DevPanel + string.Join("\n", "seconds 2",
			"click CheatMenuButton", "click CupsMenuButton", "screen", "click CupsMenuButton", "screen",
			"click AchievementDropdown", "press DownArrow", "click AchievementDropdown", "click UnlockAchievementButton",
			"click ParticleSlider", "press RightArrow", "press RightArrow", "press RightArrow", "click SunShaftsToggle", "click BloomToggle", "screen", "state", ""));

		Assert.DoesNotContain("FpsCounter", Between(output, 1));
		Assert.Contains("FpsCounter: Update FPS: 60", Between(output, 2));
		Assert.Matches("BensFpsCounter: Bens Update FPS: (59|60)\n", Between(output, 2));
		Assert.Contains("] Halloween", Between(output, 2));
		Assert.DoesNotContain("] Halloween", Between(output, 3));
		string state = States(output)[0];
		Assert.Contains("achievements: ACH_FIRST_WIN\n", state);
		string particles = Regex.Match(Between(output, 4), @"ParticleSlider = (\d+)\.00").Groups[1].Value;
		Assert.NotEqual("300", particles);
		Assert.Contains("quality 3: particles " + particles + ",", state);
		Assert.Contains("Player1Cam: fov 70, bloom off, sun shafts off", state);
		Assert.Contains("colour cycle off, reflection probe on", state);
	}

	// The graphics from the options screen, the garage and the dev panel: quality 0 cuts particles and turns the effects and
	// dirty reflections off, quality 5 brings them back; the garage's saved message fades; the colour cycles and the
	// spinning signs move; GfxToggle flips the effects and its label.
	[Fact]
	public void QualityLevelsGfxToggleAndTheEffectsWork()
	{
		string output = HostRun.Run(string.Join("\n", "frames 125", "click StartButton", "click OptionsButton",
			"click QualityPrevButton", "click QualityPrevButton", "click QualityPrevButton", "click ApplyButton", "state",
			"click QualityNextButton", "click QualityNextButton", "click QualityNextButton", "click QualityNextButton", "click QualityNextButton",
			"click ApplyButton", "state", "click BackButton", "click GarageButton", "click ApplyButton", "state", "seconds 2.5", "state", "")
			+ HostRun.DevPanel + "click GfxToggleButton\nscreen\nstate\n");

		string[] states = States(output);
		Assert.Contains("quality 0: particles 50, start line 50, dirty reflections off (0 of 8 shown)", states[0]);
		Assert.Contains("bloom off, sun shafts off", states[0]);
		Assert.Contains("quality 5: particles 500, start line 500, dirty reflections on (8 of 8 shown)", states[1]);
		Assert.Contains("bloom on, sun shafts on", states[1]);
		Assert.Contains("InfoText: \"Profile saved\" alpha 1\n", states[2]);
		Assert.Contains("InfoText: \"Profile saved\" alpha 0\n", states[3]);
		// Turned (the signs) or coloured (the sun shafts, the edge colour) in between.
		foreach (string name in new[] { "AutoRotator", "SimpleRotate", "RotateObject", "RandomRotation", "EdgeCancellationCam", "Player1Cam" })
			Assert.NotEqual(Changing(states[2], name), Changing(states[3], name));
		Assert.Contains("GfxToggleButtonLabel: LOW GFX", output.Split("> screen")[1]);
		Assert.Contains("bloom off, sun shafts off", states[4]);
		Assert.Contains("colour cycle off, reflection probe off", states[4]);
	}

	static string Line(string text, string start) => text.Split('\n').First(l => l.StartsWith(start));
	static string Changing(string text, string name) => Regex.Match(Line(text, name), @"(?:turned|colour|shafts on) (\(.*?\))").Groups[1].Value;

	// Controls: Z (the profile's Action1) leaves the attract screen; T saves the controller config and the next start
	// loads it (the saved config edited in between); at start GUIManager's touch path hides the button hints and
	// the touch controls are hidden.
	[Fact]
	public void TSavesTheControllerConfigAndTheNextStartLoadsIt()
	{
		string prefs = HostRun.NewPrefsFile();
		string first = HostRun.Run("frames 125\nstate\npress Z\npress T\nscreen\n", prefs);
		Assert.Contains("screens: MainMenuScreen", first);
		Assert.Contains("controls: accelerate UpArrow, reverse DownArrow, fire Space", first);
		Assert.Contains("hints: SelectHint none off, BackHint none off", first);
		Assert.Contains("TouchControls on: TouchCamera off, TouchStickControl off, TouchButtonControlA off", first);
		string saved = File.ReadAllText(prefs);
		Assert.Contains("fireWeaponKey", saved);

		File.WriteAllText(prefs, saved.Replace("fireWeaponKey\\\":32", "fireWeaponKey\\\":120"));
		string second = HostRun.Run("frames 125\nstate\n", prefs);
		Assert.Contains("controls: accelerate UpArrow, reverse DownArrow, fire X,", second);
	}

	// The eyeball talk in its own scene: slides wrap both ways; three pandas drop (the first the freak) and rest on the floor;
	// space adds one, T grows the tentacles, down takes the floor away and they fall; the eyes turn to a point of
	// interest (resting on it when it is within their reach); the cursor and the click marker follow the mouse; the
	// floor's reflection probe mirrors the camera; the swirlers drift. A freak dropped again (space after down)
	// while the first one falls with its tentacles drawn in has its own tentacles drawn in and grown by T.
	[Fact]
	public void EyeballTalkSlidesPandasTentaclesFloorAndEyes()
	{
		string output = HostRun.Run(string.Join("\n", "frames 5", "screen", "press LeftArrow", "screen", "press RightArrow", "press RightArrow", "screen",
			"seconds 1", "state", "press Space", "press T", "press DownArrow", "mouse 960 540", "mouseclick", "seconds 1", "state",
			"press T", "frames 20", "press Space", "state", "press T", "seconds 1", "state", ""), scene: "EyeballTalk");

		Assert.Contains("Text: Eyeballs", Between(output, 1));
		Assert.Contains("Text: Tentacles", Between(output, 2));
		Assert.Contains("Text: Points of interest", Between(output, 3));
		string[] states = States(output);
		string[] pandas = Pandas(states[0]);
		Assert.Equal(3, pandas.Length);
		Assert.All(pandas, p => Assert.Matches(@": at \([-0-9.]+, 20, ", p));
		Assert.Contains("floor on", states[0]);
		Assert.Contains("scale (0.03, 0.3, 0.03)", Line(states[0], "TentacleA"));
		Assert.Equal(4, Pandas(states[1]).Length);
		Assert.Matches(@"PandaFreak\(Clone\): at \([-0-9.]+, -", states[1]);
		Assert.Contains("floor off", states[1]);
		Assert.Contains("scale (3, 3, 3)", Line(states[1], "TentacleA"));
		Assert.Contains("Cursor: at (0, 150, -500)", states[1]);
		Assert.Contains("ClickMarker: at (0, 150, 0)", states[1]);
		Assert.Contains("FloorReflection: at (0, -149.9, -600)", states[1]);
		Assert.Matches(@"eyes: on [^,]+, EyeL 0(\.0\d)? degrees off it, EyeR 0(\.0\d)? degrees off it", states[1]);
		Assert.NotEqual(Line(states[0], "Swirler0"), Line(states[1], "Swirler0"));
		Assert.Equal(2, states[2].Split('\n').Count(l => l.StartsWith("TentacleA") && l.EndsWith("scale (0.03, 0.3, 0.03)")));
		Assert.Contains("scale (3, 3, 3)", Line(states[3], "TentacleA"));
	}

	// The eyeball talk with the floor raised: the reflection probe is mirrored about the floor's height (plus its offset).
	[Fact]
	public void TheFloorReflectionMirrorsTheCameraAboutARaisedFloor()
	{
		GameObject cam = new GameObject("Cam") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0f, 150f, -600f);
		GameObject floor = new GameObject("Floor");
		floor.transform.position = new Vector3(0f, 10f, 0f);
		GameObject probe = new GameObject("FloorReflection");
		probe.AddComponent<ReflectionProbe>();
		probe.AddComponent<RealtimeReflection>().target = floor.transform;
		EngineHost.Frame();

		Assert.Equal(-129.9f, probe.transform.position.y, 3);
	}

	// The workshop scene publishes the remote storage's message.dat at its start: not while the storage (the
	// folder beside the prefs) lacks it, and once a user puts it there, at the next start.
	[Fact]
	public void TheWorkshopSceneStartsByPublishingTheMessageFile()
	{
		string prefs = HostRun.NewPrefsFile();
		string missing = HostRun.Run("frames 2\nstate\n", prefs, "Workshop");
		Directory.CreateDirectory(Path.ChangeExtension(prefs, ".cloud"));
		File.WriteAllText(Path.Combine(Path.ChangeExtension(prefs, ".cloud"), "message.dat"), "hello");
		string held = HostRun.Run("frames 2\nstate\n", prefs, "Workshop");

		Assert.Contains("eResult: k_EResultFileNotFound", missing);
		Assert.Contains("workshop items: none", missing);
		Assert.Contains("workshop items: 1 message.dat \"Title!\"", held);
		Assert.DoesNotContain("eResult", held);
	}

	static string[] Pandas(string state) => state.Split('\n').Where(l => l.StartsWith("Panda") && l.Contains(": at")).ToArray();

	// In a race: the location scenes (the Weapons War event, the fourth ticket, runs at Night, so its location
	// replaces the attract race's Day and sets the lighting); the FOV kick (at the green light the player's
	// camera widens by 20, a second later it narrows back); the dev panel's telemetry of the player's moving car.
	[Fact]
	public void ARaceSwapsTheLocationKicksTheFovAndShowsTheTelemetry()
	{
		string output = HostRun.Run(HostRun.Menu("EventsScreen") + string.Join("\n", "press RightArrow", "press RightArrow", "press RightArrow", "frames 10",
			"press Return", "frames 5", "state", "hold UpArrow", "seconds 3.4", "state", "seconds 1.2", "state", "") + HostRun.DevPanel + "screen\n");

		string[] states = States(output);
		Assert.Contains("[scene Locations/Night loaded", output);
		Assert.Equal("location Night (2 scenes): Trilight sky (0.05, 0.05, 0.2), equator (0.5, 0.5, 0.5), ground (0, 0, 0), intensity 0.5", Line(states[0], "location"));
		Assert.Single(states[0].Split('\n'), l => l.StartsWith("location"));
		Assert.StartsWith("Player1Cam: fov 60,", Line(states[0], "Player1Cam"));
		Assert.StartsWith("Player1Cam: fov 79", Line(states[1], "Player1Cam"));
		Assert.StartsWith("Player1Cam: fov 60,", Line(states[2], "Player1Cam"));
		Assert.Matches(@"CarTelemetry: Speed [1-9][0-9.]* \| Track 0\.[0-9]+", Between(output, 1));
	}

	// The dev panel's tools: the numeric field steps and stops at its maximum; an empty entry's exception is logged
	// and the program goes on, and a value typed past the maximum is taken as it; a carousel item eases the content to it.
	[Fact]
	public void NumericFieldStepsAndClampsAndTheCarouselSnaps()
	{
		string output = HostRun.Run("frames 125\n" + HostRun.DevPanel + string.Join("\n", "screen",
			"click IncrementButton", "click IncrementButton", "click IncrementButton", "screen", "click DecrementButton", "screen",
			"click IntInputField", "type ", "type 9", "screen", "click CarouselItem2", "state", "seconds 1", "state", ""));

		Assert.Contains("  Text: 3\n", Between(output, 1));
		Assert.Contains("  Text: 5\n", Between(output, 2));
		Assert.Contains("  Text: 4\n", Between(output, 3));
		Assert.Single(Regex.Matches(output, "Exception: System.FormatException"));
		Assert.Contains("  Text: 5\n", Between(output, 4));
		Assert.Contains("CarouselContent: x 422, target -128", States(output)[0]);
		Assert.Matches("CarouselContent: x -11[89][.0-9]*, target -128", States(output)[1]);
	}

	// Each quality level's caps, effects and dirty reflections (shown again going back up), and the trims
	// PerformanceSetup makes at start.
	[Fact]
	public void PerformanceSetupFollowsTheQualityLevel()
	{
		GameObject cam = new GameObject("Cam");
		var shafts = cam.AddComponent<UnityStandardAssets.ImageEffects.SunShafts>();
		var bloom = cam.AddComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
		// A car's reflection that starts while the quality level is low (it turns its renderer off and hides).
		GameObject reflection = new GameObject("DirtyReflection");
		reflection.transform.SetParent(new GameObject("Reflection").transform);
		reflection.transform.parent.SetParent(new GameObject("Car").transform);
		MeshRenderer render = reflection.AddComponent<MeshRenderer>();
		reflection.AddComponent<DirtyReflection>();
		Main.showDirtyReflection = false;
		ParticleSystem halved = new GameObject("Halved").AddComponent<ParticleSystem>(), killed = new GameObject("Killed").AddComponent<ParticleSystem>();
		halved.maxParticles = killed.maxParticles = 100;
		PerformanceSetup perf = new GameObject("Perf").AddComponent<PerformanceSetup>();
		perf.ParticleSystemsToHalve.Add(halved);
		perf.ParticleSystemsToKill.Add(killed);
		B.Set(perf, "sunShaftComps", new[] { shafts });
		B.Set(perf, "shaftsColCycleComps", new ShaftsColourCycle[0]);
		B.Set(perf, "bloomComps", new[] { bloom });
		QualitySettings.SetQualityLevel(1);
		EngineHost.Frame();

		Assert.Equal(50, halved.maxParticles);
		Assert.Equal(0, killed.maxParticles);
		Assert.False(killed.emission.enabled);
		int[] caps = { 50, 100, 200, 300, 400, 500 };
		foreach (int level in new[] { 1, 0, 2, 5, 3, 4 })
		{
			QualitySettings.SetQualityLevel(level);
			perf.UpdatePerformanceSettings();
			bool high = level >= 2;
			Assert.Equal(caps[level], Main.MaxParticles);
			Assert.Equal(caps[level], Main.MaxStartLineParticles);
			Assert.Equal((high, high), (shafts.enabled, bloom.enabled));
			Assert.Equal(high, Main.showDirtyReflection);
			Assert.Equal((high, high), (reflection.activeSelf, render.enabled));
		}
		QualitySettings.SetQualityLevel(7);
		perf.UpdatePerformanceSettings();
		Assert.Equal(400, Main.MaxParticles);
		QualitySettings.SetQualityLevel(3);
	}

	// Each platform's Setup gives the hint images its sprites and shows or hides the helpers, the keyboard keys
	// and (Wii U) the exit button; Android hides the hints.
	[Fact]
	public void GUIManagerDressesTheHintsForEachPlatform()
	{
		GameObject holder = new GameObject("GUI");
		holder.SetActive(false);
		GUIManager gui = holder.AddComponent<GUIManager>();
		Image select = new GameObject("Select").AddComponent<Image>(), back = new GameObject("Back").AddComponent<Image>();
		gui.replaceSelectImagesList = new[] { select, null };
		gui.replaceBackImagesList = new[] { back };
		GameObject helper = new GameObject("Helper"), key = new GameObject("Key");
		gui.buttonHelpers = new[] { helper };
		gui.keyboardButtons = new[] { key };
		gui.ExitButton = new GameObject("Exit");
		foreach (string p in new[] { "pc", "ps4", "xbone", "wiiu" })
		{
			typeof(GUIManager).GetField(p + "SelectImage").SetValue(gui, new Sprite { name = p + "Select" });
			typeof(GUIManager).GetField(p + "BackImage").SetValue(gui, new Sprite { name = p + "Back" });
		}

		gui.SetupPS4();
		Assert.Equal(("ps4Select", "ps4Back", true, false), (select.sprite.name, back.sprite.name, helper.activeSelf, key.activeSelf));
		gui.SetupXBOX();
		Assert.Equal(("xboneSelect", "xboneBack", true, false), (select.sprite.name, back.sprite.name, helper.activeSelf, key.activeSelf));
		gui.SetupPC();
		Assert.Equal(("pcSelect", "pcBack", true, true), (select.sprite.name, back.sprite.name, helper.activeSelf, key.activeSelf));
		Assert.True(gui.ExitButton.activeSelf);
		gui.SetupWIIU();
		Assert.Equal(("wiiuSelect", "wiiuBack", false, false), (select.sprite.name, back.sprite.name, helper.activeSelf, key.activeSelf));
		Assert.False(gui.ExitButton.activeSelf);
		gui.SetupAndroid();
		Assert.False(select.gameObject.activeSelf || back.gameObject.activeSelf || helper.activeSelf || key.activeSelf);
	}

	// A typed value is clamped to the bounds (-1: no bound on that side) and rounded to one decimal; a float
	// field steps by 0.1 and shows one decimal.
	[Fact]
	public void IntInputFieldClampsTypedValuesAndStepsFloatsByATenth()
	{
		GameObject go = new GameObject("Field");
		go.SetActive(false);
		InputField input = go.AddComponent<InputField>();
		input.textComponent = new GameObject("Text").AddComponent<Text>();
		mbIntInputField field = go.AddComponent<mbIntInputField>();
		field.inputField = input;
		field.min = 2f;
		field.useFloat = true;
		go.SetActive(true);
		Assert.Equal("2.0", input.text);

		input.text = "1234.56";
		field.UpdateValueChange();
		Assert.Equal(1234.6f, field.result);
		Assert.Equal(35, input.textComponent.fontSize);
		input.text = "-7";
		field.UpdateValueChange();
		Assert.Equal("2.0", input.text);
		field.Increment();
		Assert.Equal("2.1", input.text);
		Assert.Equal(45, input.textComponent.fontSize);
		field.max = 2.1f;
		input.text = "9";
		field.UpdateValueChange();
		Assert.Equal("2.1", input.text);
	}

	// Asking again for the loaded location reloads nothing; clearing it unloads it (the swap to another one and
	// its lighting run in the race test above).
	[Fact]
	public void LocationManagerLoadsALocationOnceAndClearsIt()
	{
		Scenes.Register();
		EngineHost.LoadFirstScene("Loader");
		LocationManager locations = new GameObject("LocationManager").AddComponent<LocationManager>();
		EngineHost.Frame();

		locations.SetLocation("Night");
		EngineHost.Frame();
		locations.SetLocation("Night");
		EngineHost.Frame();
		Assert.Equal("Night", Assert.Single(Object.FindObjectsOfType<Location>()).name);
		locations.ClearLocation();
		Assert.Empty(Object.FindObjectsOfType<Location>());
		Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.sceneCount);
	}

	// The touch controls (matched by name) stay hidden at the start and in the menus, show when a race starts,
	// hide on the pause screen and show again on resuming.
	[Fact]
	public void TouchControlsShowAndHideByName()
	{
		string output = HostRun.Run("frames 125\nstate\npress Return\npress Return\nframes 3\npress Return\nframes 2\npress Return\nframes 3\npress Return\n"
			+ "press Space\npress Return\nframes 20\npress Return\nframes 5\npress Return\nframes 10\nstate\npress Escape\nstate\npress Escape\nstate\n");

		string off = "TouchControls on: TouchCamera off, TouchStickControl off, TouchButtonControlA off, TouchButtonControlB off";
		string on = off.Replace(" off", " on");
		Assert.Equal(new[] { off, on, off, on }, output.Split('\n').Where(l => l.StartsWith("TouchControls ")));
	}
}
