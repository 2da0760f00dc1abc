// The "UI" canvas of GameScene: UIMainMenu with its screens (panels named after Main.eScreens), the
// LanguageManager and the labels it fills, the panels around the screens, the touch controls and GUIManager.
// Buttons call what their screens need, as the scene's event bindings would.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's whole UI at start. Build creates the root Canvas object and adds UIMainMenu
/// and LanguageManager under it. It then calls one builder per screen: each makes a panel under
/// Canvas, wires its buttons to UIMainMenu, mbGlobal or component handlers, and hands its empty
/// labels to LanguageManager fields. Screen pairs each panel with its Main.eScreens value and,
/// through the recursive name search in Find, with the object to select first. The static Canvas
/// field is shared by every builder, and later steps look up objects that earlier builders made, so
/// the order of calls in Build matters.
/// </summary>
public static class GameUI
{
	/// <summary>
	/// Set once in Build. Panel falls back to it when no parent is given, and RaceUnlock,
	/// SaveChoice, Touch and the demo label parent to it directly, so it must be assigned before
	/// any of them run.
	/// </summary>
	public static Transform Canvas;

	/// <summary>
	/// The order here is needed. Canvas is assigned before any panel exists. global.uiMainMenu is
	/// assigned before Touch reads it. The screens array is built before index 5 is patched. Touch
	/// comes last because its Find for "ExitButton" needs the main menu panel to exist already.
	/// </summary>
	public static void Build(mbGlobal global)
	{
		GameObject ui = B.Go("UI");
		ui.AddComponent<RectTransform>();
		ui.AddComponent<Canvas>();
		// A screen space canvas: its centre is the screen's, and a UI element's position is in pixels.
		ui.transform.position = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f);
		// Must come before the screen builders below: Panel with a null parent, RaceUnlock,
		// SaveChoice and Touch all parent to this transform.
		Canvas = ui.transform;
		UIMainMenu menu = B.Go("MainMenu", Canvas).AddComponent<UIMainMenu>();
		LanguageManager lm = B.Go("LanguageManager", Canvas).AddComponent<LanguageManager>();
		global.uiMainMenu = menu;
		// Unity's FindObjectOfType returns null when the scene holds no active EventSystem, so
		// events is null in that case.
		menu.events = Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
		menu.minimumResolution = new Vector2(1024f, 600f);
		menu.lockPrefab = Resources.Load<GameObject>("Prefabs/Lock");
		// MainMenu, which runs inside the screens initializer below, replaces this with its three
		// demo objects. If this line were moved after that initializer, it would overwrite them
		// with the empty array.
		global.sceneReferences.buyGameButtons = new GameObject[0];

		// Eleven entries, one per builder call. Index 5 is left as the default struct and filled
		// once the garage panel at index 4 exists.
		menu.screens = new[]
		{
			Screen(Main.eScreens.AttractScreen, Attract(menu, lm), "StartButton"),
			Screen(Main.eScreens.MainMenuScreen, MainMenu(menu, lm, global), "RaceButton"),
			Screen(Main.eScreens.DialogueScreen, Dialogue(menu), null),
			Screen(Main.eScreens.CarSelectScreen, CarSelect(menu, lm), null),
			Screen(Main.eScreens.GarageScreen, Garages.Garage(menu, lm), null),
			default,
			Screen(Main.eScreens.EventsScreen, Events(menu, lm), "EventSelector"),
			Screen(Main.eScreens.OptionsScreen, Options.Build(menu, lm, global), null),
			Screen(Main.eScreens.RaceScreen, Hud.Build(menu, global), null),
			Screen(Main.eScreens.EscapeScreen, Escape(menu, lm), "ResumeButton"),
			Screen(Main.eScreens.ResultsScreen, Results(menu, lm), null),
		};
		// RaceGarageScreen reuses the GarageScreen panel object, so both screens show the same
		// mbGarage. This depends on index 4 holding the garage entry; reordering the initializer
		// would point it at another panel.
		menu.screens[5] = Screen(Main.eScreens.RaceGarageScreen, menu.screens[4].panel, null);
		// The upgrade garage, the race unlock panel and the save choice panel are built after the
		// screens array, so none of them is an entry in menu.screens.
		Garages.UpgradeGarage(menu, lm);
		RaceUnlock(menu, lm, global);
		SaveChoice(menu);
		DevPanel.Build(global);
		// Touch reads global.uiMainMenu, which is set at the top of Build, and
		// Options.Mobile/Pc/Console, read after Options.Build has run in the screens initializer.
		Touch(global);
	}

	/// <summary>
	/// firstSelected names a descendant of panel, for example "ResumeButton" under EscapeScreen. If
	/// the name is absent, Find returns null and the .gameObject access throws; a null name leaves
	/// firstSelected at its default.
	/// </summary>
	static UIMainMenu.tScreen Screen(Main.eScreens screen, GameObject panel, string firstSelected)
	{
		UIMainMenu.tScreen s = new UIMainMenu.tScreen();
		s.screen = screen;
		s.panel = panel;
		if (firstSelected != null) s.firstSelected = Find(panel.transform, firstSelected).gameObject;
		return s;
	}

	/// <summary>
	/// A depth-first search that checks root itself before its children in child order and returns
	/// the first match, or null. With duplicate names, such as the two "OptionsButton" objects or
	/// several "Title" texts, the earlier subtree wins.
	/// </summary>
	public static Transform Find(Transform root, string name)
	{
		if (root.name == name) return root;
		for (int i = 0; i < root.childCount; i++)
		{
			Transform t = Find(root.GetChild(i), name);
			if (t != null) return t;
		}
		return null;
	}

	/// <summary>
	/// With no parent given the panel goes under Canvas, so Canvas must already be set.
	/// </summary>
	public static GameObject Panel(string name, Transform parent = null) => B.Ui(name, parent ?? Canvas, false);

	// A button's label (its child 0 Text).
	public static Text Label(Button b) => b.transform.GetChild(0).GetComponent<Text>();

	/// <summary>
	/// Thin pass-through to B.Button. The label defaults to empty text, which LanguageManager fills
	/// for the buttons whose label it is handed.
	/// </summary>
	public static Button Btn(string name, Transform parent, UnityEngine.Events.UnityAction onClick, string label = "") => B.Button(name, parent, onClick, label);

	/// <summary>
	/// The screen shown first. Its StartButton is also the first-selected object named in the
	/// screens list, and it switches to the main menu by the screen's name string.
	/// </summary>
	static GameObject Attract(UIMainMenu menu, LanguageManager lm)
	{
		GameObject p = Panel("AttractScreen");
		Button start = Btn("StartButton", p.transform, () => menu.SetCurrentScreen("MainMenuScreen"));
		lm.StartButtonText = Label(start);
		menu.gStartButton = start.gameObject;
		lm.StartToSelectText = B.Text("ToSelect", p.transform);
		return p;
	}

	/// <summary>
	/// Each localized button gives its Text to a LanguageManager field. Garage and Upgrades get
	/// fixed English labels instead.
	/// </summary>
	static GameObject MainMenu(UIMainMenu menu, LanguageManager lm, mbGlobal global)
	{
		GameObject p = Panel("MainMenuScreen");
		Transform t = p.transform;
		lm.RaceButtonText = Label(Btn("RaceButton", t, menu.RaceButton));
		Btn("GarageButton", t, menu.OpenGarage, "GARAGE");
		Btn("UpgradesButton", t, menu.OpenUpgradeGarage, "UPGRADES");
		lm.OptionsButtonText = Label(Btn("OptionsButton", t, () => menu.SetCurrentScreen("OptionsScreen")));
		lm.ExitButtonText = Label(Btn("ExitButton", t, menu.QuitGame));
		lm.MainToSelectText = B.Text("ToSelect", t);
		// Shown in the demo only (mbGlobal.Awake turns on buyGameButtons when Main.isDemo).
		Button buy = Btn("BuyGameButton", t, global.OpenSteamStorePage);
		// Hidden here; a later switch, described in the comment above, turns it on in the demo.
		buy.gameObject.SetActive(false);
		lm.MainBuyDemoText = Label(buy);
		lm.MainDemoText = B.Text("DemoText", t);
		lm.MainDemoText.gameObject.SetActive(false);
		// Parented to Canvas rather than to this panel, so it is not part of the MainMenuScreen
		// panel.
		lm.demoLabelText = B.Text("DemoLabel", Canvas);
		lm.demoLabelText.gameObject.SetActive(false);
		// These are the three objects the demo shows. This replaces the empty array set at the
		// start of Build.
		global.sceneReferences.buyGameButtons = new[] { buy.gameObject, lm.MainDemoText.gameObject, lm.demoLabelText.gameObject };
		return p;
	}

	// The career story: DialogueScreen writes the story's lines and makes a button per choice.
	static GameObject Dialogue(UIMainMenu menu)
	{
		// The screen and the manager sit on the same panel and are linked both ways: the manager's
		// "dialogue" is the screen, and the screen's "manager" is the manager.
		GameObject p = Panel("DialogueScreen");
		DialogueScreen screen = p.AddComponent<DialogueScreen>();
		DialogueManager manager = p.AddComponent<DialogueManager>();
		Image portrait = B.Image("Portrait", p.transform);
		B.Set(screen, "manager", manager);
		B.Set(screen, "characterImage", portrait);
		B.Set(screen, "nameText", B.Text("SpeakerName", p.transform));
		B.Set(screen, "textRef", B.Text("DialogueText", p.transform));
		// Resources.Load returns null when the prefab is missing from a Resources folder, and then
		// GetComponent throws here.
		B.Set(screen, "buttonPrefab", Resources.Load<GameObject>("Prefabs/ChoiceButton").GetComponent<Button>());
		GameObject choices = B.Ui("Choices", p.transform);
		// The choice buttons the screen creates under this parent are stacked vertically by the
		// layout group.
		choices.AddComponent<VerticalLayoutGroup>();
		B.Set(screen, "buttonParent", choices.GetComponent<RectTransform>());
		B.Set(screen, "textDelay", 0.02f);
		B.Set(manager, "dialogue", screen);
		// Only one story asset, Career0, is supplied.
		B.Set(manager, "stories", new[] { Resources.Load<TextAsset>("Dialogue/Career0") });
		menu.dialogueManager = manager;
		return p;
	}

	/// <summary>
	/// Builds four player slots, P1 to P4. Each has a join prompt, a joined panel holding the car
	/// name, and a ready label. The player-numbered Texts are collected in arrays and then handed
	/// to LanguageManager by index.
	/// </summary>
	static GameObject CarSelect(UIMainMenu menu, LanguageManager lm)
	{
		GameObject p = Panel("CarSelectScreen");
		Transform t = p.transform;
		lm.PreviewInfoText = B.Text("PreviewInfo", t);
		// Size 4 matches the loop below; slot i is player i + 1, for example index 2 gets the
		// objects named "P3Join", "P3Joined" and "P3Ready".
		menu.playerSlots = new UIMainMenu.tPlayerSlot[4];
		Text[] press = new Text[4], instruction = new Text[4], ready = new Text[4];
		for (int i = 0; i < 4; i++)
		{
			string n = "P" + (i + 1);
			Transform slot = B.Ui(n, t).transform;
			UIMainMenu.tPlayerSlot s = new UIMainMenu.tPlayerSlot();
			s.joinPrompt = B.Ui(n + "Join", slot);
			press[i] = B.Text("PressText", s.joinPrompt.transform);
			s.joinedPanel = B.Ui(n + "Joined", slot, false);
			instruction[i] = B.Text("InstructionText", s.joinedPanel.transform);
			s.carName = B.Text(n + "Car", s.joinedPanel.transform);
			s.readyLabel = B.Ui(n + "Ready", slot, false);
			ready[i] = B.Text("ReadyText", s.readyLabel.transform);
			menu.playerSlots[i] = s;
		}
		// Index 0 goes to the P1 field and so on, so these lines rely on the loop order above.
		lm.P1PressInstructionText = press[0]; lm.P2PressInstructionText = press[1]; lm.P3PressInstructionText = press[2]; lm.P4PressInstructionText = press[3];
		lm.P1InstructionText = instruction[0]; lm.P2InstructionText = instruction[1]; lm.P3InstructionText = instruction[2]; lm.P4InstructionText = instruction[3];
		lm.P1ReadyText = ready[0]; lm.P2ReadyText = ready[1]; lm.P3ReadyText = ready[2]; lm.P4ReadyText = ready[3];
		menu.readyWarning = B.Ui("ReadyWarning", t, false);
		lm.WarningText = B.Text("WarningText", menu.readyWarning.transform);
		lm.PreviewStartButtonText = Label(Btn("CarSelectStartButton", t, menu.CarSelectStart));
		lm.PreviewBackButtonText = Label(Btn("CarSelectBackButton", t, menu.GoBackAScreen));
		return p;
	}

	// The event tickets (mbRaceEventSelector builds them from the race events): submit starts the race.
	static GameObject Events(UIMainMenu menu, LanguageManager lm)
	{
		GameObject p = Panel("EventsScreen");
		lm.EventScreenTitleText = B.Text("Title", p.transform);
		lm.RUCongratsText = B.Text("EventInfoTitle", p.transform);
		// Named "EventSelector" because the EventsScreen entry in Build selects this object first
		// by that name.
		GameObject selector = B.Ui("EventSelector", p.transform);
		mbRaceEventSelector events = selector.AddComponent<mbRaceEventSelector>();
		events.infoText = B.Text("EventInfo", p.transform);
		// The selector's own submit and cancel events lead to starting the race and to the
		// previous screen. The Go and arrow buttons below call the selector rather than the menu.
		events.mOnSubmit.AddListener(menu.BeginRace);
		events.mOnCancel.AddListener(menu.GoBackAScreen);
		Btn("PrevEventButton", p.transform, events.GoToPrev, "<");
		Btn("NextEventButton", p.transform, events.GoToNext, ">");
		Btn("GoButton", p.transform, events.SubmitButtonPress, "GO");
		lm.EventScreenBackButtonText = Label(Btn("EventsBackButton", p.transform, menu.GoBackAScreen));
		return p;
	}

	static GameObject Escape(UIMainMenu menu, LanguageManager lm)
	{
		GameObject p = Panel("EscapeScreen");
		lm.EscPausedTitleText = B.Text("Title", p.transform);
		// Named "ResumeButton" to match the first-selected name of EscapeScreen in Build.
		lm.EscBackButtonText = Label(Btn("ResumeButton", p.transform, menu.ResumeRace));
		Btn("OptionsButton", p.transform, () => menu.SetCurrentScreen("OptionsScreen"), "OPTIONS");
		// Quit goes to GoToAttractOnResults directly, the same handler the Yes button uses.
		lm.EscQuitButtonText = Label(Btn("QuitButton", p.transform, menu.GoToAttractOnResults));
		// The "are you sure" box (no handler of the first commit opens it).
		GameObject sure = B.Ui("AreYouSurePanel", p.transform, false);
		lm.AreYouSureTitleText = B.Text("Title", sure.transform);
		lm.YesButtonText = Label(Btn("YesButton", sure.transform, menu.GoToAttractOnResults));
		// The lambda captures sure, so No only hides this box and changes no screen.
		lm.NoButtonText = Label(Btn("NoButton", sure.transform, () => sure.SetActive(false)));
		return p;
	}

	/// <summary>
	/// Two sub-panels, both hidden at start: the race results with ten standings rows, and the
	/// post-results cup standings reached through ShowPostResults. An upgrade unlock box, also
	/// hidden, closes itself with its OK button.
	/// </summary>
	static GameObject Results(UIMainMenu menu, LanguageManager lm)
	{
		GameObject p = Panel("ResultsScreen");
		menu.resultsPanel = B.Ui("ResultsPanel", p.transform, false);
		Transform r = menu.resultsPanel.transform;
		lm.InstantReplayTitleText = B.Text("InstantReplayTitle", r);
		lm.StandingsTitleText = B.Text("StandingsTitle", r);
		// Ten rows named "Standing0" to "Standing9"; the cup list below uses the same count and
		// "CupStanding" names.
		menu.standings = new Text[10];
		for (int i = 0; i < 10; i++) menu.standings[i] = B.Text("Standing" + i, r);
		menu.recordText = B.Text("RecordText", r);
		lm.ReplayInstructionsText = B.Text("ReplayInstructions", r);
		lm.CupStatndingsButtonText = Label(Btn("CupStandingsButton", r, menu.ShowPostResults));
		menu.postResultsPanel = B.Ui("PostResultsPanel", p.transform, false);
		Transform post = menu.postResultsPanel.transform;
		lm.CupStandingsTitleText = B.Text("CupStandingsTitle", post);
		menu.cupStandings = new Text[10];
		for (int i = 0; i < 10; i++) menu.cupStandings[i] = B.Text("CupStanding" + i, post);
		lm.ChampReplayInstructionsText = B.Text("ReplayInstructions", post);
		lm.NextRaceButtonText = Label(Btn("NextRaceButton", post, menu.NextRace));
		Btn("ResultsGarageButton", post, menu.OpenGarage, "GARAGE");
		Btn("MenuButton", post, menu.GoToAttractOnResults, "MENU");
		// The upgrade unlocked box (no handler of the first commit opens it).
		GameObject upgrade = B.Ui("UpgradeUnlockPanel", p.transform, false);
		lm.UpgradeTitleText = B.Text("Title", upgrade.transform);
		// The lambda captures upgrade, so OK only hides this box.
		lm.UpgradeOKButtonText = Label(Btn("UpgradeOKButton", upgrade.transform, () => upgrade.SetActive(false)));
		return p;
	}

	static void RaceUnlock(UIMainMenu menu, LanguageManager lm, mbGlobal global)
	{
		// Parented to Canvas rather than to a screen panel, and not part of menu.screens.
		GameObject p = B.Ui("RaceUnlockPanel", Canvas, false);
		menu.raceUnlockPanel = p;
		lm.CongratsTitleText = B.Text("CongratsTitle", p.transform);
		lm.YouHaveTitleText = B.Text("YouHaveTitle", p.transform);
		lm.RaceUnlockCongratsText = B.Text("RaceUnlockCongrats", p.transform);
		// Continue and Later both call CancelSteamStorePage; only Buy Now opens the store page.
		lm.RaceUnlockContinueText = Label(Btn("ContinueButton", p.transform, global.CancelSteamStorePage));
		lm.buyBannerDescText = B.Text("BuyBannerDesc", p.transform);
		lm.buyOpenStoreText = Label(Btn("BuyNowButton", p.transform, global.OpenSteamStorePage));
		lm.buyCancelStoreText = Label(Btn("LaterButton", p.transform, global.CancelSteamStorePage));
	}

	/// <summary>
	/// A hidden panel at Canvas level with one button per save location. The two Texts are handed
	/// to UIMainMenu, not to LanguageManager.
	/// </summary>
	static void SaveChoice(UIMainMenu menu)
	{
		GameObject p = B.Ui("SaveChoicePanel", Canvas, false);
		menu.saveChoicePanel = p;
		menu.cloudSaveText = B.Text("CloudSaveText", p.transform);
		menu.localSaveText = B.Text("LocalSaveText", p.transform);
		Btn("CloudSaveButton", p.transform, menu.UseCloudSave, "CLOUD");
		Btn("LocalSaveButton", p.transform, menu.UseLocalSave, "LOCAL");
	}

	// The touch controls (GUIManager shows them, HideTouchControls hides their parts) and GUIManager.
	static void Touch(mbGlobal global)
	{
		GameObject touch = B.Ui("TouchControls", Canvas, false);
		touch.AddComponent<InControl.TouchManager>();
		HideTouchControls hide = touch.AddComponent<HideTouchControls>();
		GameObject cam = B.Go("TouchCamera", touch.transform);
		GameObject stick = B.Ui("TouchStickControl", touch.transform);
		stick.AddComponent<InControl.TouchStickControl>();
		GameObject a = B.Ui("TouchButtonControlA", touch.transform);
		a.AddComponent<InControl.TouchButtonControl>();
		GameObject b = B.Ui("TouchButtonControlB", touch.transform);
		b.AddComponent<InControl.TouchButtonControl>();
		// The four objects handed to HideTouchControls: the camera, the stick and both buttons.
		hide.touchElements = new[] { cam, stick, a, b };
		global.uiMainMenu.touchControls = hide;

		GUIManager gui = B.Go("GUIManager", Canvas).AddComponent<GUIManager>();
		gui.mobileControls = touch;
		gui.mobileOptionsScreen = Options.Mobile;
		gui.pcOptionsScreen = Options.Pc;
		gui.consoleOptionsScreen = Options.Console;
		// Finds the main menu's ExitButton by searching the whole canvas, so MainMenu must have
		// run before this.
		gui.ExitButton = Find(Canvas, "ExitButton").gameObject;
		gui.keyboardButtons = new GameObject[0];
		gui.buttonHelpers = new GameObject[0];
		// Loads 25 hint sprites, five hints for each of five platforms. For example, "pc" with
		// "Select" passes the name "pcSelectImage" along with the sprite loaded from
		// "ButtonHints/pcSelect".
		foreach (string s in new[] { "Select", "Back", "Y", "Left", "Right" })
			foreach (string platform in new[] { "pc", "key", "ps4", "xbone", "wiiu" })
				B.Set(gui, platform + s + "Image", Resources.Load<Sprite>("ButtonHints/" + platform + s));
	}
}
