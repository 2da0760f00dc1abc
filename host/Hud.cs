// The race HUD (the RaceScreen panel): pacer icons of the top bar, pickup icons and ammo counts for the
// one, two and four player layouts, slipstream bars, manual override marks, the random pickup roulette,
// the controls reminder, the radars of the chase cameras and the frame rate monitor.
using UnityEngine;
using UnityEngine.UI;

public static class Hud
{
	static readonly string[] pickups = { "Shield", "Missile", "Minigun", "Bomb", "Ghost" };

	public static GameObject Build(UIMainMenu menu, mbGlobal global)
	{
		GameObject p = GameUI.Panel("RaceScreen");
		Transform t = p.transform;
		mbGlobal.UIElements ui = global.sceneReferences.uiElements;

		Transform top = B.Ui("TopBar", t).transform;
		menu.topBarPacers = new[] { B.Image("PandaIcon", top, false).gameObject, B.Image("TigerIcon", top, false).gameObject, B.Image("HalloweenIcon", top, false).gameObject };

		// Per layout and player: one Image per pickup (the ammo ones with their count Text as child 0).
		foreach (string layout in new[] { "Single", "Two", "Four" })
		{
			Transform l = B.Ui(layout, t).transform;
			int players = layout == "Single" ? 1 : layout == "Two" ? 2 : 4;
			for (int player = 1; player <= players; player++)
				foreach (string pickup in pickups)
				{
					string name = "p" + player + pickup + layout;
					Image icon = B.Image(name, l, false);
					if (pickup == "Missile" || pickup == "Minigun" || pickup == "Bomb") B.Text("Count", icon.transform);
					B.Set(ui, name, icon);
				}
		}
		ui.slipstreamSliders = new Slider[4];
		for (int i = 0; i < 4; i++) ui.slipstreamSliders[i] = B.Slider("SlipstreamSlider" + (i + 1), t, 0f, 1f);
		ui.manualOverrideSingle = B.Ui("ManualOverrideSingle", t, false);
		ui.manualOverrideTwo = Marks("ManualOverrideTwo", t, 2);
		ui.manualOverrideFour = Marks("ManualOverrideFour", t, 4);
		menu.twoWayResults = Children(Marks("TwoWayResults", t, 2));
		menu.fourWayResults = Children(Marks("FourWayResults", t, 4));
		global.sceneReferences.weaponsControlContext = B.Text("WeaponsControlContext", t, "PRESS SPACE TO FIRE");
		global.sceneReferences.weaponsControlContext.gameObject.SetActive(false);
		ui.debugText = B.Text("DebugText", t);
		p.AddComponent<mbFrameRateMonitor>();

		Roulette(t, global);
		menu.controlsReminder = Reminder(t);
		Radars(t, global);
		return p;
	}

	// A holder whose children are per-player marks, off at start.
	static GameObject Marks(string name, Transform parent, int count)
	{
		GameObject holder = B.Ui(name, parent);
		for (int i = 0; i < count; i++) B.Image(name + "P" + (i + 1), holder.transform, false);
		return holder;
	}

	static GameObject[] Children(GameObject holder)
	{
		GameObject[] list = new GameObject[holder.transform.childCount];
		for (int i = 0; i < list.Length; i++) list[i] = holder.transform.GetChild(i).gameObject;
		return list;
	}

	// The random pickup roulette: per layout slot an Image whose sprite cycles through the pickups.
	static void Roulette(Transform parent, mbGlobal global)
	{
		GameObject go = B.Ui("RandomPickup", parent);
		mbRandomPickup roulette = go.AddComponent<mbRandomPickup>();
		foreach (string pickup in new[] { "missile", "minigun", "shield", "ghost", "bomb" })
			B.Set(roulette, "images." + pickup + "Image", Resources.Load<Sprite>("PickupIcons/" + pickup));
		foreach (string slot in new[] { "p1Single", "p1Two", "p2Two", "p1Four", "p2Four", "p3Four", "p4Four" })
			B.Set(roulette, "iconRefs." + slot, B.Image("Random_" + slot, go.transform, false));
		global.sceneReferences.randomPickupHandler = roulette;
	}

	// The controls reminder: the keyboard and the pad panels, each an image and texts that fade together.
	static mbControlsReminderUI Reminder(Transform parent)
	{
		GameObject go = B.Ui("ControlsReminder", parent);
		mbControlsReminderUI reminder = go.AddComponent<mbControlsReminderUI>();
		B.Set(reminder, "waitForFade", 4f);
		B.Set(reminder, "fadeSpeed", 10f);
		foreach (string kind in new[] { "pc", "xbox" })
		{
			GameObject panel = B.Ui(kind == "pc" ? "KeyboardControls" : "PadControls", go.transform, false);
			mbControlsReminderUI.FadeObject fade = new mbControlsReminderUI.FadeObject();
			fade.mainImage = panel.AddComponent<Image>();
			fade.textToFade = kind == "pc"
				? new[] { B.Text("Drive", panel.transform, "ARROWS: DRIVE"), B.Text("Fire", panel.transform, "SPACE: FIRE  Z: DEFEND"), B.Text("View", panel.transform, "V: VIEW  C: LOOK BACK") }
				: new[] { B.Text("Drive", panel.transform, "TRIGGERS: DRIVE"), B.Text("Fire", panel.transform, "LB: FIRE  RB: DEFEND") };
			B.Set(reminder, kind + "Parent", panel);
			B.Set(reminder, kind + "FadeImages", new[] { fade });
		}
		return reminder;
	}

	// One radar per chase camera (off until the camera follows a player's car).
	static void Radars(Transform parent, mbGlobal global)
	{
		mbChaseCam[] cams = { global.cameras.player1Cam, global.cameras.player2Cam, global.cameras.player3Cam, global.cameras.player4Cam };
		for (int i = 0; i < cams.Length; i++)
		{
			GameObject go = B.Ui("Radar" + (i + 1), parent, false);
			B.Ui("Markers", go.transform);
			mbCarRadar radar = go.AddComponent<mbCarRadar>();
			radar.carTex = Resources.Load<Texture>("Radar/CarPip");
			B.Set(radar, "warningLight", B.Image("WarningLight", go.transform, false).gameObject);
			cams[i].mRadar = radar;
		}
	}
}
