// The host's part of the graphics, dev panel, platform, eyeball talk and small tools jobs.
// Commands: "state" prints what these jobs change that the screen print does not show (quality, particle
// caps and camera effects, the platform's achievements and workshop items, the location lighting, and what
// moves, spins, fades or crumbles in the world, the story's portrait); "mouse X Y" puts the pointer on a screen
// point; "mouseclick" presses the left button for a frame; "type TEXT" types into the selected input field and
// ends the edit. Place puts into GameScene the props no other builder places, as the editor would:
// the spinning signs by the start line; DevTools the dev panel's numeric field and carousel.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class Tools
{
	/// <summary>
	/// Returns true for the four names it handles (also when "type" finds no field) and false for
	/// any other, so the caller can pass the name on to other handlers.
	/// </summary>
	public static bool Command(string name, string arg, TextWriter o)
	{
		switch (name)
		{
			case "state":
				Print(o);
				return true;
			case "mouse":
				// Splits on single spaces and parses each part with the invariant culture; only
				// the first two numbers are used, and a non-numeric part makes float.Parse throw.
				float[] xy = arg.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				EngineHost.SetMousePosition(new Vector3(xy[0], xy[1], 0f));
				return true;
			case "type":
				// Typed into the selected field, as the keys would, then the edit ends (Return, through the event system).
				EventSystem events = EventSystem.current;
				// The null-conditional chain gives null when there is no event system, nothing is
				// selected, or the selection has no InputField; that case is reported and still
				// counts as handled.
				InputField field = events?.currentSelectedGameObject?.GetComponent<InputField>();
				if (field == null)
				{
					o.WriteLine("no input field selected");
					return true;
				}
				field.text = arg;
				ExecuteEvents.Execute(field.gameObject, new BaseEventData(events), ExecuteEvents.submitHandler);
				// One frame runs after the submit, so what it sets off is updated before the next
				// command reads the world.
				EngineHost.Frame();
				return true;
			case "mouseclick":
				// The button is down for exactly one frame and up for the next, so the game sees a
				// press and then a release, as with a real click.
				EngineHost.SetMouseButton(0, true);
				EngineHost.Frame();
				EngineHost.SetMouseButton(0, false);
				EngineHost.Frame();
				return true;
		}
		return false;
	}

	public static void Place(mbGlobal global)
	{
		// Four signs hang off this group at local x -50, -30, 30 and 50, height 8, each turned by
		// a different rotator; the loop at the end gives each a mesh filter and renderer.
		Transform signs = B.Go("Signs").transform;
		signs.position = new Vector3(0f, 0f, -770f);
		B.Add<AutoRotator>("AutoRotator", signs).transform.localPosition = new Vector3(-30f, 8f, 0f);
		SimpleRotate simple = B.Add<SimpleRotate>("SimpleRotate", signs);
		simple.transform.localPosition = new Vector3(30f, 8f, 0f);
		simple.speed = 90f;
		mbRotateObject rotate = B.Add<mbRotateObject>("RotateObject", signs);
		rotate.transform.localPosition = new Vector3(-50f, 8f, 0f);
		// Only the y component is set, so this sign turns about the vertical axis alone.
		rotate.speed = new Vector3(0f, 2f, 0f);
		RandomRotation random = B.Add<RandomRotation>("RandomRotation", signs);
		random.transform.localPosition = new Vector3(50f, 8f, 0f);
		random.RotationTime = 2f;
		for (int i = 0; i < signs.childCount; i++) Prefabs.Mesh(signs.GetChild(i).gameObject);

		// The main menu's button hints that GUIManager dresses for the platform: a hint image per pad button,
		// the button helper and the keyboard key labels.
		GUIManager gui = Object.FindObjectOfType<GUIManager>();
		Transform hints = B.Ui("Hints", GameUI.Find(GameUI.Canvas, "MainMenuScreen")).transform;
		// Each list holds one image; the "state" print concatenates these five lists to report
		// each hint's sprite and whether it is on.
		gui.replaceSelectImagesList = new[] { B.Image("SelectHint", hints) };
		gui.replaceBackImagesList = new[] { B.Image("BackHint", hints) };
		gui.replaceYImagesList = new[] { B.Image("YHint", hints) };
		gui.replaceLeftImagesList = new[] { B.Image("LeftHint", hints) };
		gui.replaceRightImagesList = new[] { B.Image("RightHint", hints) };
		gui.buttonHelpers = new[] { B.Ui("ButtonHelper", hints) };
		gui.keyboardButtons = new[] { B.Ui("KeyboardButton", hints) };
	}

	// In the dev panel: a numeric field (mbIntInputField, 1..5, with - and + buttons; a typed entry is taken when
	// its edit ends) and a carousel whose items snap the content to themselves when clicked (ContentSnapTo).
	public static void DevTools(Transform parent)
	{
		GameObject field = B.Ui("IntInputField", parent);
		InputField input = field.AddComponent<InputField>();
		input.textComponent = B.Text("Text", field.transform);
		mbIntInputField spinner = field.AddComponent<mbIntInputField>();
		spinner.inputField = input;
		spinner.min = 1f;
		spinner.max = 5f;
		// The starting value 3 lies inside the 1..5 range set just above.
		spinner.result = 3f;
		// The listener drops the typed string; UpdateValueChange is called with no argument.
		input.onEndEdit.AddListener(_ => spinner.UpdateValueChange());
		GameUI.Btn("DecrementButton", parent, spinner.Decrement, "-");
		GameUI.Btn("IncrementButton", parent, spinner.Increment, "+");

		ContentSnapTo carousel = B.Ui("CarouselContent", B.Ui("Carousel", parent).transform).AddComponent<ContentSnapTo>();
		// Items sit at local x 0, 300 and 600 inside this content, which starts at x 472; "state"
		// prints the content's x and its snap target.
		carousel.transform.localPosition = new Vector3(472f, 0f, 0f);
		for (int i = 0; i < 3; i++)
		{
			Button item = GameUI.Btn("CarouselItem" + i, carousel.transform, null, "ITEM " + i);
			item.transform.localPosition = new Vector3(i * 300f, 0f, 0f);
			// The item is declared inside the loop, so each listener captures its own button:
			// clicking the second one snaps to (300, 0, 0).
			item.onClick.AddListener(() => carousel.SnapToTarget(item.transform.localPosition));
		}
	}

	/// <summary>
	/// Up to two decimals with trailing zeros dropped: 1.50 prints "1.5" and 2 prints "2".
	/// </summary>
	static string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
	static string V(Vector3 v) => "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
	/// <summary>
	/// Alpha is printed only when below 1: an opaque (0.5, 0.7, 1) colour prints three numbers, a
	/// half-transparent one adds ", 0.5".
	/// </summary>
	static string C(Color c) => "(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + (c.a < 1f ? ", " + F(c.a) : "") + ")";
	static string On(bool b) => b ? "on" : "off";
	/// <summary>
	/// A missing component counts as off; this overload is nested in the bool one, as On(On(x)), to
	/// print the word.
	/// </summary>
	static bool On(Behaviour b) => b != null && b.enabled;

	static void Print(TextWriter o)
	{
		GameObject[] all = EngineHost.AllObjects().ToArray();
		// Lines built from all also list inactive objects (dirty reflections, touch controls),
		// while the per-object loop below walks only live ones.
		GameObject[] live = all.Where(g => g.activeInHierarchy).ToArray();

		if (Object.FindObjectOfType<PerformanceSetup>() != null)
		{
			// The count shown takes only active objects whose renderer is enabled, out of every
			// object with DirtyReflection.
			GameObject[] dirty = all.Where(g => g.GetComponent<DirtyReflection>() != null).ToArray();
			o.WriteLine("quality " + QualitySettings.GetQualityLevel() + ": particles " + Main.MaxParticles + ", start line " + Main.MaxStartLineParticles
				+ ", dirty reflections " + On(Main.showDirtyReflection) + " (" + dirty.Count(g => g.activeInHierarchy && g.GetComponent<MeshRenderer>().enabled) + " of " + dirty.Length + " shown)");
		}
		// Only chase cameras that also carry SunShafts are listed.
		foreach (GameObject g in live.Where(g => g.GetComponent<mbChaseCam>() != null && g.GetComponent<SunShafts>() != null))
			o.WriteLine(g.name + ": fov " + F(g.GetComponent<Camera>().fieldOfView) + ", bloom " + On(On(g.GetComponent<BloomOptimized>()))
				+ ", sun shafts " + On(On(g.GetComponent<SunShafts>())) + " " + C(g.GetComponent<SunShafts>().sunColor)
				+ ", colour cycle " + On(On(g.GetComponent<ShaftsColourCycle>())) + ", reflection probe " + On(On(g.GetComponent<ReflectionProbe>())));
		foreach (EdgeColourCycle e in live.Select(g => g.GetComponent<EdgeColourCycle>()).Where(e => e != null))
			o.WriteLine(e.name + ": edge colour " + C(e.edgeDtect.edgesOnlyBgColor));
		mbDevPanel dev = Object.FindObjectOfType<mbDevPanel>();
		if (dev != null)
		{
			// Achievement names come from the dev panel's dropdown, so without the panel no
			// achievements line is printed.
			string[] names = B.Get<Dropdown>(dev, "achievementDropdown").options.Select(d => d.text).ToArray();
			// A name is listed only when the lookup succeeds and reports it as got.
			o.WriteLine("achievements: " + string.Join(", ", names.Where(n => Steamworks.SteamUserStats.GetAchievement(n, out bool got) && got)));
		}
		o.WriteLine("workshop items: " + (Steamworks.SteamRemoteStorage.published.Count == 0 ? "none" : string.Join(", ", Steamworks.SteamRemoteStorage.published)));
		if (Main.mGlobal != null)
		{
			Main.KeyInputs k = Main.mGlobal.variables.keyInputs;
			o.WriteLine("controls: accelerate " + k.accelerateKey + ", reverse " + k.reverseKey + ", fire " + k.fireWeaponKey + ", defend " + k.useDefenseKey + ", view " + k.changeViewKey
				+ " (pad " + k.accelerate + ", " + k.reverse + ", " + k.fireWeapon + ", " + k.useDefense + ", " + k.changeView + ")");
		}
		if (Object.FindObjectOfType<GUIManager>() is GUIManager gui)
		{
			Image[] hints = gui.replaceSelectImagesList.Concat(gui.replaceBackImagesList).Concat(gui.replaceYImagesList).Concat(gui.replaceLeftImagesList).Concat(gui.replaceRightImagesList).ToArray();
			o.WriteLine("hints: " + string.Join(", ", hints.Select(h => h.name + " " + (h.sprite != null ? h.sprite.name : "none") + " " + On(h.gameObject.activeSelf))
				.Concat(gui.buttonHelpers.Concat(gui.keyboardButtons).Concat(new[] { gui.ExitButton }).Select(g => g.name + " " + On(g.activeSelf)))));
		}
		foreach (HideTouchControls touch in all.Select(g => g.GetComponent<HideTouchControls>()).Where(t => t != null))
			o.WriteLine(touch.name + " " + On(touch.gameObject.activeInHierarchy) + ": " + string.Join(", ", touch.touchElements.Select(e => e.name + " "
				+ On(e.activeSelf && e.GetComponents<Behaviour>().All(b => b.enabled)))));
		// The ambient values come from the global RenderSettings, so every Location prints the
		// same lighting; the scene count tells how many scenes are loaded.
		foreach (Location l in Object.FindObjectsOfType<Location>())
			o.WriteLine("location " + l.name + " (" + UnityEngine.SceneManagement.SceneManager.sceneCount + " scenes): " + RenderSettings.ambientMode + " sky " + C(RenderSettings.ambientSkyColor)
				+ ", equator " + C(RenderSettings.ambientEquatorColor) + ", ground " + C(RenderSettings.ambientGroundColor) + ", intensity " + F(RenderSettings.ambientIntensity));

		foreach (GameObject g in live)
		{
			// The && binds tighter than the ||, so mbObservable counts only on objects that are
			// neither racer nor pacer, while every other component, or a name starting with
			// "Tentacle", qualifies alone.
			if (g.GetComponent<AutoRotator>() || g.GetComponent<SimpleRotate>() || g.GetComponent<mbRotateObject>() || g.GetComponent<RandomRotation>() || g.GetComponent<mbSwirler>()
				|| g.GetComponent<mbMouseObject>() || g.GetComponent<ClickToMove>() || g.GetComponent<mbObservable>() && g.GetComponent<mbRacer>() == null && g.GetComponent<mbPacer>() == null
				|| g.GetComponent<RealtimeReflection>() || g.name.StartsWith("Tentacle"))
				o.WriteLine(g.name + ": at " + V(g.transform.position) + ", turned " + V(g.transform.eulerAngles) + ", scale " + V(g.transform.localScale));
			if (g.GetComponent<ContentSnapTo>() is ContentSnapTo snap)
				o.WriteLine(g.name + ": x " + F(g.transform.localPosition.x) + ", target " + F(snap.targetX));
			if (g.GetComponent<mbEyeManager>() is mbEyeManager eyes)
			{
				Transform target = B.Get<Transform>(eyes, "mTarget");
				// The parent's name labels the eyes; each angle is between the eye's forward axis
				// and the line to the target, so 0 means looking straight at it.
				o.WriteLine(g.transform.parent.name + " eyes: " + (target == null ? "on nothing" : "on " + target.name + ", "
					+ string.Join(", ", eyes.mEye.Select(e => e.name + " " + F(Vector3.Angle(e.forward, target.position - e.position)) + " degrees off it"))));
			}
			// Printed only when a Text sits on the same object as the fade component.
			if ((g.GetComponent<TextFadeOut>() || g.GetComponent<mbTextFadeConstant>()) && g.GetComponent<Text>() is Text text)
				o.WriteLine(g.name + ": \"" + text.text + "\" alpha " + F(text.color.a));
			if (g.GetComponent<mbCrumble>())
				o.WriteLine(g.name + ": " + (B.Get<GameObject>(g.GetComponent<mbCrumble>(), "staticModel").activeSelf ? "whole" : "crumbling"));
			if (g.GetComponent<DialogueScreen>() is DialogueScreen talkScreen && B.Get<Image>(talkScreen, "characterImage") is Image portrait)
				o.WriteLine(portrait.name + ": " + (portrait.sprite != null ? portrait.sprite.name : "none") + " " + On(portrait.gameObject.activeSelf));
			if (g.GetComponent<DestroyAfterTimer>() is DestroyAfterTimer timed)
				o.WriteLine(g.name + ": destroyed " + F(timed.timer) + " s after its start");
		}
		if (Object.FindObjectOfType<mbEyeballTalk>() is mbEyeballTalk talk)
			o.WriteLine("floor " + On(talk.mFloor.activeSelf));
	}
}
