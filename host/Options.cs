// The options screen: the mobile OptionsManager (GUIManager keeps it, and destroys the PC and console
// ones) with its graphics, audio, controls and language panels; the music player's volume sliders; the
// language list (LanguageItem, LanguageSnapTo) and dropdown; the "settings" command.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Options
{
	public static GameObject Mobile, Pc, Console;

	public static GameObject Build(UIMainMenu menu, LanguageManager lm, mbGlobal global)
	{
		GameObject p = GameUI.Panel("OptionsScreen");
		Pc = B.Ui("PCOptions", p.transform);
		Console = B.Ui("ConsoleOptions", p.transform);
		Mobile = B.Ui("MobileOptions", p.transform);
		OptionsManager o = Mobile.AddComponent<OptionsManager>();
		global.sceneReferences.mobileOptionsManager = o;
		o.uiMenu = menu;
		o.tileTransitionSpeed = 4000f;
		o.resolutionTooLowMessage = "Resolution too low";
		Transform t = Mobile.transform;
		// The lambda reads o.audioPanel when clicked, not now. The panel is still null here and is
		// only assigned further down, before any click can happen.
		lm.LeftScreenText = new[] { GameUI.Label(GameUI.Btn("LeftScreenButton", t, () => o.SetSelectedScreen(o.audioPanel))) };
		// Likewise, o.controlsPanel is read when the button is clicked, after Build has assigned
		// it.
		lm.RightScreenText = new[] { GameUI.Label(GameUI.Btn("RightScreenButton", t, () => o.SetSelectedScreen(o.controlsPanel))) };

		// Graphics: minimap, quality, racer names (left/right selections), apply and back.
		o.graphicsPanel = Screen("GraphicsPanel", t);
		Transform g = o.graphicsPanel.transform;
		lm.GraphicsTitleText = new[] { B.Text("Title", g) };
		// The minimap title is set directly and never handed to LanguageManager, so it keeps the
		// fixed text "MINIMAP" whatever the language.
		o.graphics.minimap = Choice("Minimap", g, new[] { "OFF", "ON" }, out Text minimapTitle);
		minimapTitle.text = "MINIMAP";
		// Six displayed values, "0" to "5". The selection only shows them; the values are read
		// elsewhere.
		o.graphics.quality = Choice("Quality", g, new[] { "0", "1", "2", "3", "4", "5" }, out Text qualityTitle);
		o.graphics.showRacerNames = Choice("ShowRacerNames", g, new[] { "False", "True" }, out Text namesTitle);
		o.graphics.resolution = Choice("Resolution", g, new[] { "1920 x 1080" }, out Text resolutionTitle);
		o.graphics.fullScreen = Choice("FullScreen", g, new[] { "False", "True" }, out Text fullTitle);
		o.graphics.antialiasing = B.Ui("Antialiasing", g).AddComponent<Dropdown>();
		o.graphics.vSyncToggle = B.Toggle("VSync", g, true, null);
		// Apply and back are kept in locals because their labels go to LanguageManager at the end
		// of Build, together with the other panels' back buttons.
		Button apply = GameUI.Btn("ApplyButton", g, o.SaveGraphicSettings);
		Button back = GameUI.Btn("BackButton", g, o.BackButton);
		o.graphics.applyButton = apply;
		o.graphics.backButton = back;
		o.graphics.selector = B.Ui("Selector", g).transform;
		// Only the GameObject is stored, so the Button is fetched again with GetComponent when its
		// label is taken for the language title.
		o.graphics.localisationObject = GameUI.Btn("LanguageButton", g, () => o.SetSelectedScreen(o.langPanel)).gameObject;
		lm.QualityTitleText = new[] { qualityTitle };
		lm.showRacerNames = new[] { namesTitle };
		lm.ResolutionTitleText = new[] { resolutionTitle };
		lm.FullScreenTitleText = new[] { fullTitle };
		lm.LanguageTitleText = new[] { GameUI.Label(o.graphics.localisationObject.GetComponent<Button>()) };

		// Audio: each volume button gives its slider the focus; the sliders drive the music player.
		o.audioPanel = Screen("AudioPanel", t);
		Transform a = o.audioPanel.transform;
		lm.AudioTitleText = new[] { B.Text("Title", a) };
		// Build needs an mbMusicPlayer already in the scene. If FindObjectOfType returns null, the
		// assignments of mobmasterVol and the others below throw a NullReferenceException.
		mbMusicPlayer music = Object.FindObjectOfType<mbMusicPlayer>();
		// The slider value v is ignored: the callbacks call the player's setters with no argument,
		// and the sliders themselves are handed to the player below. Master and music volume also
		// call SetVolume; the FX slider does not.
		o.audio.masterVolumeSlider = B.Slider("MasterVolumeSlider", a, 0f, 1f, v => { music.SetMasterVolume(); music.SetVolume(); });
		o.audio.musicVolumeSlider = B.Slider("MusicVolumeSlider", a, 0f, 1f, v => { music.SetMusicVolume(); music.SetVolume(); });
		o.audio.soundFXSlider = B.Slider("SoundFXSlider", a, 0f, 1f, v => music.SetFXVolume());
		o.audio.mastervolumeBtn = GameUI.Btn("MasterVolumeButton", a, () => o.SetSelectedAudioSlider(o.audio.masterVolumeSlider));
		o.audio.musicVolumeBtn = GameUI.Btn("MusicVolumeButton", a, () => o.SetSelectedAudioSlider(o.audio.musicVolumeSlider));
		o.audio.soundFXVolumeBtn = GameUI.Btn("SoundFXVolumeButton", a, () => o.SetSelectedAudioSlider(o.audio.soundFXSlider));
		o.audio.pressXToConfirm = B.Text("PressXToConfirm", a, "PRESS X TO CONFIRM");
		// The confirm prompt starts hidden; nothing in Build turns it on.
		o.audio.pressXToConfirm.gameObject.SetActive(false);
		o.audio.backBtn = GameUI.Btn("AudioBackButton", a, o.BackButton);
		music.mobmasterVol = o.audio.masterVolumeSlider;
		music.mobmusicVol = o.audio.musicVolumeSlider;
		music.mobfxVolume = o.audio.soundFXSlider;
		lm.MasterVolumeButtonText = new[] { GameUI.Label(o.audio.mastervolumeBtn) };
		lm.MusicVolumeButtonText = new[] { GameUI.Label(o.audio.musicVolumeBtn) };
		lm.SoundFXVolButtonText = new[] { GameUI.Label(o.audio.soundFXVolumeBtn) };

		// Controls: the key and pad bindings, read only.
		o.controlsPanel = Screen("ControlsPanel", t);
		Transform c = o.controlsPanel.transform;
		lm.ControlsTitleText = new[] { B.Text("Title", c) };
		lm.AccelTitleText = new[] { B.Text("Accelerate", c) };
		lm.SteerTitleText = new[] { B.Text("Steer", c) };
		lm.KeyReverseText = new[] { B.Text("KeyReverse", c) };
		lm.keyHandbrakeText = new[] { B.Text("KeyHandbrake", c) };
		lm.keyFireWepText = new[] { B.Text("KeyFireWeapon", c) };
		lm.keyUseDefText = new[] { B.Text("KeyUseDefense", c) };
		lm.keyPauseText = new[] { B.Text("KeyPause", c) };
		lm.keyRealignVRText = new[] { B.Text("KeyRealignVR", c) };
		lm.keyChangeViewText = new[] { B.Text("KeyChangeView", c) };
		lm.padReverseText = new[] { B.Text("PadReverse", c) };
		lm.padHandbrakeText = new[] { B.Text("PadHandbrake", c) };
		lm.padFireWepText = new[] { B.Text("PadFireWeapon", c) };
		lm.padUseDefText = new[] { B.Text("PadUseDefense", c) };
		lm.padPauseText = new[] { B.Text("PadPause", c) };
		lm.padRealignVRText = new[] { B.Text("PadRealignVR", c) };
		lm.padChangeViewText = new[] { B.Text("PadChangeView", c) };
		o.controls.backBtn = GameUI.Btn("ControlsBackButton", c, o.BackButton);

		// Language: the list of the languages that have texts (a click switches) and the dropdown (LanguageManager
		// gives it its options).
		o.langPanel = Screen("LanguagePanel", t);
		Transform l = o.langPanel.transform;
		lm.LanguageDropTitleText = new[] { B.Text("Title", l) };
		GameObject scroll = B.Ui("LanguageList", l);
		ScrollRect rect = scroll.AddComponent<ScrollRect>();
		RectTransform content = B.Ui("Content", scroll.transform).GetComponent<RectTransform>();
		LanguageSnapTo snap = scroll.AddComponent<LanguageSnapTo>();
		snap.scrollRect = rect;
		snap.contentPanel = content;
		// The position of each language in this array is the index passed to ChangeLanguage.
		string[] langs = Language.GetLanguages();
		for (int i = 0; i < langs.Length; i++)
		{
			// The copy gives each click handler its own index. A lambda capturing i would share
			// the single loop variable, so with three languages every button would pass 3 once the
			// loop had finished.
			int index = i;
			Button item = GameUI.Btn("Language_" + langs[i], content, () => lm.ChangeLanguage(index), langs[i]);
			item.gameObject.AddComponent<LanguageItem>().snapper = snap;
			// Only the first list item is recorded, as the list's top item.
			if (i == 0) o.lang.topItem = item.GetComponent<RectTransform>();
		}
		Dropdown drop = B.Ui("LanguageDropdown", l).AddComponent<Dropdown>();
		drop.captionText = B.Text("LanguageDropdownLabel", drop.transform);
		// onValueChanged passes the chosen option index, so ChangeLanguage is added as an int
		// handler directly.
		drop.onValueChanged.AddListener(lm.ChangeLanguage);
		lm.languageDrop = drop;
		// Unlike the other back buttons, which call o.BackButton, the language back button returns
		// to the graphics panel, the one that opened it.
		o.lang.backBtn = GameUI.Btn("LanguageBackButton", l, () => o.SetSelectedScreen(o.graphicsPanel));
		lm.ApplyButtonText = new[] { GameUI.Label(apply) };
		// One language entry labels all four back buttons, so the four Text components are
		// collected into a single array.
		lm.BackOneButtonText = new[] { GameUI.Label(back), GameUI.Label(o.audio.backBtn), GameUI.Label(o.controls.backBtn), GameUI.Label(o.lang.backBtn) };
		return p;
	}

	// "settings": what the screen print does not show of the settings: the music player's source, the
	// mixer volumes, the other sounds playing (UI select sounds) and how far the language list is scrolled.
	public static bool Command(string name, string arg, System.IO.TextWriter output)
	{
		// Any other command name returns false, so the caller can try other handlers. From here on
		// the command counts as handled.
		if (name != "settings") return false;
		mbMusicPlayer music = Object.FindObjectOfType<mbMusicPlayer>();
		// With no music player in the scene the command prints nothing but still reports that it
		// handled the command.
		if (music == null) return true;
		AudioSource source = music.GetComponent<AudioSource>();
		output.WriteLine("music: " + (source.clip != null ? source.clip.name : "none") + (source.isPlaying ? ", playing" : ", stopped") + ", volume " + F(source.volume));
		// Each exposed mixer parameter is read in turn; GetFloat returns false when it cannot read
		// one, and "unset" is printed in its place. Example output: "mixer: masterVolume 0.00
		// musicVolume -10.00 fxVolume unset".
		output.WriteLine("mixer:" + string.Concat(new[] { "masterVolume", "musicVolume", "fxVolume" }.Select(v => " " + v + " " + (music.mainMixer.GetFloat(v, out float f) ? F(f) : "unset"))));
		// The music player's own source is left out, so this lists only the other sources
		// currently playing.
		output.WriteLine("playing: " + string.Join(", ", Object.FindObjectsOfType<AudioSource>().Where(s => s != source && s.isPlaying).Select(s => s.name)));
		LanguageSnapTo list = Object.FindObjectOfType<LanguageSnapTo>();
		// The list's scroll position is taken from the content panel's anchored y, and only when a
		// LanguageSnapTo exists.
		if (list != null) output.WriteLine("language list: y " + F(list.contentPanel.anchoredPosition.y));
		return true;
	}

	/// <summary>
	/// Two decimals in the invariant culture, so 0.5f prints as "0.50" even where the locale uses a
	/// decimal comma.
	/// </summary>
	static string F(float f) => f.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

	/// <summary>
	/// Each options panel is a new UI object under the mobile root carrying an OptionsScreen.
	/// </summary>
	static OptionsScreen Screen(string name, Transform parent) => B.Ui(name, parent).AddComponent<OptionsScreen>();

	// A left/right selection (LRSelection) showing its value in a Text, with a title.
	static LRSelection Choice(string name, Transform parent, string[] options, out Text title)
	{
		GameObject go = B.Ui(name, parent);
		// The title Text is returned through the out parameter so the caller decides whether
		// LanguageManager or a fixed string fills it.
		title = B.Text("Title", go.transform);
		LRSelection lr = go.AddComponent<LRSelection>();
		B.Set(lr, "options", options);
		B.Set(lr, "displayText", B.Text("Value", go.transform));
		// The "<" and ">" buttons call the selection's Prev and Next directly.
		GameUI.Btn(name + "PrevButton", go.transform, lr.Prev, "<");
		GameUI.Btn(name + "NextButton", go.transform, lr.Next, ">");
		return lr;
	}
}
