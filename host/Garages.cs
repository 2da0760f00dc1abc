// The two garage panels: mbGarage (the panel of GarageScreen and RaceGarageScreen) and mbGarageNew
// ("UpgradeGarageScreen"), with their rows, labels, bars, slots and tabs; buttons call their handlers.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the two garage panels and wires them to UIMainMenu and LanguageManager. Garage makes the
/// mbGarage panel, which Build places in menu.screens twice, once for GarageScreen and once for
/// RaceGarageScreen. It gives the component its settings, preview objects and five selector rows,
/// each row made by Row with arrow buttons bound to that garage's Prev/Next handlers. UpgradeGarage
/// makes the mbGarageNew panel with its stat bars, fifteen item slots, one tab per
/// mbGarageNew.UpgradeScreen name, and its navigation buttons. Its tab labels are handed to
/// LanguageManager by position, so they rely on the enum's order.
/// </summary>
public static class Garages
{
	public static GameObject Garage(UIMainMenu menu, LanguageManager lm)
	{
		GameObject p = GameUI.Panel("GarageScreen");
		Transform t = p.transform;
		mbGarage g = p.AddComponent<mbGarage>();
		menu.mGarage = g;
		// Eight colours; the colour row's arrows call PrevColour and NextColour.
		g.availableColours = new[] { Color.red, Color.blue, Color.green, Color.yellow, Color.white, Color.black, Color.cyan, Color.magenta };
		B.Set(g, "carPreviewRotationSpeed", new Vector3(0f, 1f, 0f));
		B.Set(g, "unavailableUpgradeColour", Color.grey);
		B.Set(g, "unavailableCarColour", new Color(0.2f, 0.2f, 0.2f));
		B.Set(g, "pointerSpeed", 2000f);
		B.Set(g, "carImage", B.Ui("CarImage", t).AddComponent<RawImage>());
		B.Set(g, "carRenderParent", B.Go("CarRenderParent", t).transform);
		B.Set(g, "EdgeCam", B.Go("EdgeCam", t, false));
		B.Set(g, "selectorPointer", B.Ui("SelectorPointer", t).transform);
		g.padlock = B.Ui("Padlock", t, false);
		B.Text("PadlockText", g.padlock.transform, "LOCKED");
		g.infoText = B.Text("InfoText", t).gameObject.AddComponent<mbTextFadeConstant>();
		B.Set(g, "classText", B.Text("ClassText", t));
		B.Set(g, "playerChangingText", B.Text("PlayerChanging", t));

		// The rows, top to bottom: car, colour, engine, slipstream, wheels; each with its arrows.
		Transform car = Row(t, "CarRow", g, "carSelector", lm, out lm.garageCarNameText);
		B.Set(g, "carName", B.Text("CarName", car));
		// The car row builds its arrows itself rather than through Arrows, because it keeps both
		// button objects for mbGarage.
		B.Set(g, "prevCarButton", GameUI.Btn("PrevCarButton", car, g.PrevCar, "<").gameObject);
		B.Set(g, "nextCarButton", GameUI.Btn("NextCarButton", car, g.NextCar, ">").gameObject);
		Transform colour = Row(t, "ColourRow", g, "colourSelector", lm, out lm.garageColourText);
		Arrows(colour, "Colour", g.PrevColour, g.NextColour);
		Transform engine = Row(t, "EngineRow", g, "engineSelector", lm, out lm.garageEngineText);
		B.Set(g, "engineName", B.Text("EngineName", engine));
		B.Set(g, "newEngineUpgradeIcon", NewIcon("NewEngineIcon", engine));
		Arrows(engine, "Engine", g.PrevEngine, g.NextEngine);
		Text slipLabel;
		// The slipstream label is not handed to LanguageManager, so it keeps this fixed English
		// text while the other row labels are filled by LanguageManager.
		Transform slip = Row(t, "SlipstreamRow", g, "slipstreamSelector", lm, out slipLabel);
		slipLabel.text = "SLIPSTREAM";
		B.Set(g, "slipstreamName", B.Text("SlipstreamName", slip));
		B.Set(g, "newSlipstreamUpgradeIcon", NewIcon("NewSlipstreamIcon", slip));
		Arrows(slip, "Slipstream", g.PrevSlipstream, g.NextSlipstream);
		Transform wheels = Row(t, "WheelsRow", g, "wheelSelector", lm, out lm.garageWheelsText);
		// The wheel name sits one level deeper, inside WheelNamePanel, unlike the other rows' name
		// texts.
		B.Set(g, "wheelName", B.Text("WheelName", B.Ui("WheelNamePanel", wheels).transform));
		B.Set(g, "newWheelUpgradeIcon", NewIcon("NewWheelsIcon", wheels));
		Arrows(wheels, "Wheels", g.PrevWheels, g.NextWheels);

		Button apply = GameUI.Btn("ApplyButton", t, g.ApplyButtonPress);
		lm.garageApplyButtonText = GameUI.Label(apply);
		B.Set(g, "applyButton", apply.gameObject);
		Button back = GameUI.Btn("BackButton", t, g.BackButtonPress);
		lm.garageBackButtonText = GameUI.Label(back);
		B.Set(g, "backButton", back.gameObject);
		return p;
	}

	// A garage row: an Image (its colour shows owned/locked) that mbGarage's pointer moves to, with its label.
	static Transform Row(Transform parent, string name, mbGarage g, string field, LanguageManager lm, out Text label)
	{
		// The row's Image object is passed together with the given field name, and its label Text
		// comes back through the out parameter. The callers pass LanguageManager fields directly
		// as that out argument.
		GameObject row = B.Image(name, parent).gameObject;
		B.Set(g, field, row);
		label = B.Text(name + "Label", row.transform);
		return row.transform;
	}

	// The "new upgrade" badge of a row, off until mbGarage shows it.
	static GameObject NewIcon(string name, Transform row)
	{
		// The badge is built inactive, with a fixed "NEW" text.
		GameObject icon = B.Image(name, row, false).gameObject;
		B.Text("NewText", icon.transform, "NEW");
		return icon;
	}

	/// <summary>
	/// Names the buttons from what, for example "Colour" gives "PrevColourButton" and
	/// "NextColourButton". The button objects are not kept.
	/// </summary>
	static void Arrows(Transform row, string what, UnityEngine.Events.UnityAction prev, UnityEngine.Events.UnityAction next)
	{
		GameUI.Btn("Prev" + what + "Button", row, prev, "<");
		GameUI.Btn("Next" + what + "Button", row, next, ">");
	}

	/// <summary>
	/// Not part of menu.screens; UIMainMenu reaches it through mUpgradeGarage, which the main
	/// menu's Upgrades button opens.
	/// </summary>
	public static void UpgradeGarage(UIMainMenu menu, LanguageManager lm)
	{
		GameObject p = GameUI.Panel("UpgradeGarageScreen");
		Transform t = p.transform;
		mbGarageNew g = p.AddComponent<mbGarageNew>();
		menu.mUpgradeGarage = g;
		B.Set(g, "carRotSpeed", 30f);
		B.Set(g, "carPos", B.Go("CarPos", t).transform);

		// The bars: for each stat the main bar and its _Base and _Minus bars.
		Transform bars = B.Ui("Bars", t).transform;
		string[] stats = { "acceleration", "brake", "slipstream", "weight" };
		// The slider maximum for each stat in stats, matched by index: acceleration goes from 0 to
		// 8, brake 0 to 14, slipstream 0 to 1, weight 0 to 2.
		float[] max = { 8f, 14f, 1f, 2f };
		Text[] barLabels = new Text[4];
		for (int i = 0; i < 4; i++)
		{
			Transform bar = B.Ui(stats[i] + "Bar", bars).transform;
			barLabels[i] = B.Text(stats[i] + "Label", bar);
			// Three sliders per stat, twelve in all. For example, brake with "_Base" makes
			// "brakeSlider_Base" and passes the name "sliders.brakeSlider_Base".
			foreach (string suffix in new[] { "", "_Base", "_Minus" })
				B.Set(g, "sliders." + stats[i] + "Slider" + suffix, B.Slider(stats[i] + "Slider" + suffix, bar, 0f, max[i]));
		}
		// Index order follows stats: acceleration, brake, slipstream, weight.
		lm.garageAccelBarText = barLabels[0];
		lm.garageBrakeBarText = barLabels[1];
		lm.garageSplistreamBarText = barLabels[2];
		lm.garageWeightBarText = barLabels[3];

		// The 15 slots "0".."14" in rows of five; a click picks the slot.
		Transform content = B.Ui("Content", t).transform;
		RawImage[] images = new RawImage[15];
		for (int i = 0; i < 15; i++)
		{
			GameObject slot = B.Ui(i.ToString(), content);
			images[i] = slot.AddComponent<RawImage>();
			Transform slotT = slot.transform;
			// slotT is declared inside the loop, so each listener captures its own slot's
			// transform rather than a shared loop variable.
			slot.AddComponent<Button>().onClick.AddListener(() => g.SetSelectedImage(slotT));
		}
		B.Set(g, "upgradeImages", images);
		B.Set(g, "uiElements.content", content);

		// The tabs, named after mbGarageNew.UpgradeScreen; a click opens that category.
		Transform tabs = B.Ui("Tabs", t).transform;
		// Enum names come in declaration order. The assignments below take indexes 0 to 10, so the
		// enum needs at least eleven names in the order chassis, engines, wheels, gearbox,
		// offence, defence, decals, antenna, hats, colour, slipstream; with fewer names they
		// throw.
		string[] names = System.Enum.GetNames(typeof(mbGarageNew.UpgradeScreen));
		GameObject[] tabObjects = new GameObject[names.Length];
		Text[] tabLabels = new Text[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			string n = names[i];
			// n is a fresh local on each pass, so each tab passes its own enum name string to
			// SetScreen.
			Button tab = GameUI.Btn(n, tabs, () => g.SetScreen(n));
			tabObjects[i] = tab.gameObject;
			tabLabels[i] = GameUI.Label(tab);
		}
		B.Set(g, "uiElements.tabs", tabObjects);
		lm.garageTabChassisText = tabLabels[0]; lm.garageTabEnginesText = tabLabels[1]; lm.garageTabWheelsText = tabLabels[2];
		lm.garageTabGearboxText = tabLabels[3]; lm.garageTabOffenceText = tabLabels[4]; lm.garageTabDefenceText = tabLabels[5];
		lm.garageTabDecalsText = tabLabels[6]; lm.garageTabAntennaText = tabLabels[7]; lm.garageTabHatsText = tabLabels[8];
		lm.garageTabColourText = tabLabels[9]; lm.garageTabSlipstreamText = tabLabels[10];
		GameUI.Btn("LeftScreenButton", t, g.LeftScreen, "<<");
		GameUI.Btn("RightScreenButton", t, g.RightScreen, ">>");

		B.Set(g, "uiElements.titleText", B.Text("Title", t));
		GameObject info = B.Ui("ItemInfo", t);
		B.Text("ItemName", info.transform);
		B.Set(g, "uiElements.infoText", info.transform);
		B.Set(g, "uiElements.carName", B.Text("CarName", t));
		B.Set(g, "uiElements.itemDesc", B.Text("ItemDesc", t));
		B.Set(g, "uiElements.lockImg", B.Image("Lock", t, false).gameObject);
		B.Set(g, "uiElements.carNavBtns", new[] {
			GameUI.Btn("UpgradePrevCarButton", t, g.PrevCar, "<").gameObject,
			GameUI.Btn("UpgradeNextCarButton", t, g.NextCar, ">").gameObject });
		Button done = GameUI.Btn("DoneButton", t, g.DoneBtn);
		lm.garageDoneButtText = GameUI.Label(done);
		B.Set(g, "uiElements.doneBtn", done.gameObject);
		// The same Text object is both mbGarageNew's done button text and LanguageManager's
		// garageDoneButtText.
		B.Set(g, "uiElements.doneBtnText", lm.garageDoneButtText);
		Button back = GameUI.Btn("UpgradeBackButton", t, g.BackBtn);
		lm.garageBackButtText = GameUI.Label(back);
		B.Set(g, "uiElements.backBtn", back.gameObject);
	}
}
