// The developer panel (mbDevPanel, opened with the pad shortcut Back + left stick button: Tab held, S
// pressed on the keyboard): frame readouts, the cheat menu (SaveManagerUIHook's car, upgrade and cup
// toggles and cc buttons), achievements, particle cap, sun shafts and bloom, GfxToggle, the upgrade
// debug dropdowns of mbGlobal, and the numeric field and carousel (Tools.DevTools).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class DevPanel
{
	public static void Build(mbGlobal global)
	{
		// Built under the game canvas; B.Ui gives it a RectTransform, so Commands' screen listing
		// treats its elements as UI.
		GameObject go = B.Ui("DevPanel", GameUI.Canvas);
		mbDevPanel dev = go.AddComponent<mbDevPanel>();
		dev.controllerShortcut.key1 = InControl.InputControlType.Back;
		dev.controllerShortcut.key2 = InControl.InputControlType.LeftStickButton;
		// Created inactive, so the readouts, cheats and debug controls stay hidden until the panel
		// turns DevContent on. Every later control is parented under it.
		GameObject content = B.Ui("DevContent", go.transform, false);
		Transform c = content.transform;
		// B.Set writes private serialized fields by name and throws MissingFieldException if
		// mbDevPanel has no field with that name.
		B.Set(dev, "content", content);
		B.Set(dev, "fpsCounter", B.Text("FpsCounter", c));
		B.Set(dev, "bensFpsCounter", B.Text("BensFpsCounter", c));
		B.Set(dev, "carTelemetry", B.Text("CarTelemetry", c));
		B.Set(dev, "racesWonCounter", B.Text("RacesWon", c));

		Dropdown achievements = B.Ui("AchievementDropdown", c).AddComponent<Dropdown>();
		achievements.captionText = B.Text("AchievementLabel", achievements.transform);
		// Option indices follow this order: 0 is ACH_FALL_OFF_TRACK and 2 is ACH_DRIFT.
		achievements.AddOptions(new List<string> { "ACH_FALL_OFF_TRACK", "ACH_FIRST_WIN", "ACH_DRIFT" });
		B.Set(dev, "achievementDropdown", achievements);
		GameUI.Btn("UnlockAchievementButton", c, dev.UnlockAchievement, "UNLOCK ACHIEVEMENT");

		// No handler is passed here, so setting wholeNumbers and the starting value of 300 below
		// does not call UpdateParticles during the build.
		Slider particles = B.Slider("ParticleSlider", c, 0f, 500f);
		particles.wholeNumbers = true;
		particles.value = 300f;
		particles.onValueChanged.AddListener(v => dev.UpdateParticles());
		B.Set(dev, "particleSlider", particles);
		B.Set(dev, "sunShaftsToggle", B.Toggle("SunShaftsToggle", c, true, dev.ToggleSunShafts));
		B.Set(dev, "bloomToggle", B.Toggle("BloomToggle", c, true, dev.ToggleBloom));
		// Each array holds four components, taken from player 1 to 4, so global.cameras must
		// already hold all four chase cameras.
		B.Set(dev, "sunShaftComps", GameScene.CameraParts<SunShafts>(global));
		B.Set(dev, "shaftsColCycleComps", GameScene.CameraParts<ShaftsColourCycle>(global));
		B.Set(dev, "bloomComps", GameScene.CameraParts<BloomOptimized>(global));

		// The button gets no onClick yet; its GfxToggle is added first, and then the button's
		// click is bound to that component's Toggle.
		Button gfx = GameUI.Btn("GfxToggleButton", c, null, "HI GFX");
		GfxToggle toggle = gfx.gameObject.AddComponent<GfxToggle>();
		toggle.cameras = new[] { global.cameras.player1Cam.gameObject, global.cameras.player2Cam.gameObject, global.cameras.player3Cam.gameObject, global.cameras.player4Cam.gameObject };
		toggle.text = GameUI.Label(gfx);
		gfx.onClick.AddListener(toggle.Toggle);

		CheatMenu(dev, c);
		UpgradeDebug(global, c);
		Tools.DevTools(c);
	}

	static void CheatMenu(mbDevPanel dev, Transform parent)
	{
		GameUI.Btn("CheatMenuButton", parent, dev.ToggleCheatMenu, "CHEATS");
		GameObject menu = B.Ui("CheatMenu", parent, false);
		Transform m = menu.transform;
		B.Set(dev, "cheatMenuParent", menu);
		SaveManagerUIHook hook = B.Ui("SaveManager", m).AddComponent<SaveManagerUIHook>();
		// Each pass captures its own label, so the handler gets the pressed button's Text
		// component (for example "100"), not the string.
		foreach (string cc in new[] { "50", "100", "150" })
		{
			Button b = GameUI.Btn("CC" + cc, m, null, cc);
			Text label = GameUI.Label(b);
			b.onClick.AddListener(() => hook.SetCC(label));
		}
		GameUI.Btn("GoWithCloudSaveButton", m, hook.GoWithCloudSave, "CLOUD SAVE");
		GameUI.Btn("GoWithLocalSaveButton", m, hook.GoWithLocalSave, "LOCAL SAVE");
		GameUI.Btn("ApplyUnlockedCarsButton", m, dev.ApplyUnlockedCars, "APPLY CARS");
		GameUI.Btn("SetDefaultsButton", m, dev.SetDefaults, "DEFAULTS");
		GameUI.Btn("MoreRacesButton", m, dev.MoreRaces, "+");
		GameUI.Btn("LessRacesButton", m, dev.LessRaces, "-");

		// The submenus, one open at a time (mbDevPanel.SetScreen): cars, upgrades, cups.
		GameObject cars = Submenu(dev, m, "Cars");
		// Each pair holds a field of cheatMenu.carUnlocks and the name of the toggle stored in it.
		string[][] carToggles = {
			new[] { "racerToggle", "Racer" }, new[] { "jaguarToggle", "Jaguar" }, new[] { "triumphToggle", "Triumph" },
			new[] { "spaceRacerToggle", "Racer_Space" }, new[] { "spaceMorrisToggle", "aSpaceMorris" },
			new[] { "spaceJaguarToggle", "Jaguar_Space" }, new[] { "spaceTriumphToggle", "SpaceTriumph" } };
		foreach (string[] car in carToggles)
			B.Set(hook, "cheatMenu.carUnlocks." + car[0], Toggle(car[1], cars.transform, hook.AddCar));

		GameObject upgrades = Submenu(dev, m, "Upgrades");
		object upgradeUnlocks = B.Get<object>(hook, "cheatMenu.upgradeUnlocks");
		// Only the non-public Toggle fields declared on the upgrade unlocks object get a toggle,
		// each named after its field; public fields are skipped.
		foreach (System.Reflection.FieldInfo f in upgradeUnlocks.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
			if (f.FieldType == typeof(Toggle)) f.SetValue(upgradeUnlocks, Toggle(f.Name, upgrades.transform, hook.AddUpgrade));

		GameObject cups = Submenu(dev, m, "Cups");
		string[][] cupToggles = {
			new[] { "bangerToggle", "Banger" }, new[] { "sportsToggle", "Sports" }, new[] { "weaponsToggle", "Weapons" },
			new[] { "weaponsWarToggle", "WeaponsWar" }, new[] { "closedClassToggle", "ClosedClass" }, new[] { "openClassToggle", "OpenClass" },
			new[] { "cosmicToggle", "Cosmic" }, new[] { "dragRaceToggle", "DragRace" }, new[] { "jetcarRaceToggle", "JetcarRace" },
			new[] { "demoRaceToggle", "Demo" }, new[] { "demoWeaponsRaceToggle", "Weapons_Demo" }, new[] { "crazyStockToggle", "CrazyStock" },
			new[] { "halloweenToggle", "Halloween" } };
		// B.Toggle lays siblings out 12 to a column, so the 13th cup (Halloween, index 12) lands
		// at x = 200 * 1 = 200, y = 240 - 40 * 0 = 240.
		foreach (string[] cup in cupToggles)
			B.Set(hook, "cheatMenu.raceUnlocks." + cup[0], Toggle(cup[1], cups.transform, hook.AddCup));
		// The order here is cars, upgrades, cups.
		B.Set(dev, "cheatMenus", new[] { cars, upgrades, cups });
	}

	static GameObject Submenu(mbDevPanel dev, Transform parent, string name)
	{
		// The submenu starts hidden. Its button is added to the parent rather than to the submenu,
		// so it can still be clicked while the submenu is closed.
		GameObject sub = B.Ui(name + "Menu", parent, false);
		GameUI.Btn(name + "MenuButton", parent, () => dev.SetScreen(sub), name.ToUpper());
		return sub;
	}

	// A cheat toggle named after the id it adds or removes; its change passes itself to the handler.
	static Toggle Toggle(string id, Transform parent, System.Action<Toggle> handler)
	{
		// isOn is set to false before any listener exists, so building the toggle calls no
		// handler.
		Toggle t = B.Toggle(id, parent, false, null);
		// The handler gets the toggle itself and can read its current isOn.
		t.onValueChanged.AddListener(on => handler(t));
		return t;
	}

	// mbGlobal's upgrade debug menu: the car dropdown (filled by mbGlobal.Awake) and the tier dropdowns.
	static void UpgradeDebug(mbGlobal global, Transform parent)
	{
		GameObject menu = B.Ui("UpgradeMenu", parent, false);
		// Only the menu and the four dropdowns are set on these UI elements; no options are added
		// here.
		mbGlobal.UIElements ui = global.sceneReferences.uiElements;
		ui.upgradeMenu = menu;
		ui.thisCar = Drop("ThisCar", menu.transform);
		ui.engine = Drop("Engine", menu.transform);
		ui.wheels = Drop("Wheels", menu.transform);
		ui.chassis = Drop("Chassis", menu.transform);
	}

	static Dropdown Drop(string name, Transform parent)
	{
		// The caption is a child Text named after the dropdown with "Label" appended.
		Dropdown d = B.Ui(name, parent).AddComponent<Dropdown>();
		d.captionText = B.Text(name + "Label", d.transform);
		return d;
	}
}
