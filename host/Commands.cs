// Typed commands, one a line (blank lines and lines starting with # are skipped):
//   press KEY      key down for one frame, then up for one frame (KEY: a UnityEngine.KeyCode name)
//   hold KEY / release KEY
//   frames N / seconds S   run N frames / S seconds of frames (60 a second)
//   click NAME     click an active UI element by GameObject name (or, failing that, by its label text)
//   screen         print the active menu screens, the selected element, and the active UI elements on the
//                  screen: texts, toggles ([x] NAME / [ ] NAME) and sliders (NAME = value)
//   race           print the race running in the world (event, clock, pacer, racers as seen, pickups, camera)
//   pad N CONTROL  press an InControl control (Action1, DPadRight...) on game pad N (plugged in on first use);
//                  pad N hold CONTROL / pad N release CONTROL keep it down / let it go
//   quit           (also at the end of the input, or when the game quits)
// Other commands come from other parts of the host (Tools.Command: state, type TEXT, mouse X Y, mouseclick;
// Options.Command: settings).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
	public static void Run(TextReader input, TextWriter output)
	{
		string line;
		while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			output.WriteLine("> " + line);
			string[] parts = line.Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "press":
					if (!Key(arg, output, out KeyCode pressed)) break;
					EngineHost.SetKey(pressed, true);
					Frames(1);
					EngineHost.SetKey(pressed, false);
					Frames(1);
					break;
				case "hold":
				case "release":
					if (Key(arg, output, out KeyCode key)) EngineHost.SetKey(key, parts[0] == "hold");
					break;
				case "frames":
					Frames(int.Parse(arg, CultureInfo.InvariantCulture));
					break;
				case "seconds":
					Frames((int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 60f));
					break;
				case "click":
					Click(arg, output);
					break;
				case "screen":
					Screen(output);
					break;
				case "pad":
					Pads.Command(arg, output);
					break;
				case "quit":
					return;
				case "race":
					Race.Print(output);
					break;
				default:
					if (!Tools.Command(parts[0], arg, output) && !Options.Command(parts[0], arg, output))
						output.WriteLine("unknown command: " + parts[0]);
					break;
			}
		}
	}

	static bool Key(string name, TextWriter output, out KeyCode key)
	{
		if (Enum.TryParse(name, true, out key) && Enum.IsDefined(typeof(KeyCode), key)) return true;
		output.WriteLine("unknown key: " + name);
		return false;
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n && !EngineHost.QuitRequested; i++) EngineHost.Frame();
	}

	// As a mouse would: the press selects the element, the click reaches its pointer-click handlers
	// (a Button's onClick, a Toggle's flip...). Then one frame runs.
	static void Click(string name, TextWriter output)
	{
		GameObject[] ui = EngineHost.AllObjects().Where(o => o.activeInHierarchy && o.GetComponent<Selectable>() != null).ToArray();
		GameObject go = ui.FirstOrDefault(o => o.name == name)
			?? ui.FirstOrDefault(o => o.GetComponentsInChildren<Text>().Any(t => t.text == name));
		if (go == null)
		{
			output.WriteLine("no active element named " + name);
			return;
		}
		EventSystem events = EventSystem.current;
		if (events != null) events.SetSelectedGameObject(go);
		if (go.GetComponent<Selectable>().interactable)
			ExecuteEvents.Execute(go, new PointerEventData(events), ExecuteEvents.pointerClickHandler);
		Frames(1);
	}

	// The active menu screens (the panels of UIMainMenu's screens and its upgrade garage), the element the
	// event system has selected, and the active UI elements on the screen (inside the screen rectangle, not
	// faded out; the options panels slide in from off screen): texts, toggles and sliders. UI elements are the
	// ones with a RectTransform (blank placeholders of unreached fields are plain objects).
	static void Screen(TextWriter output)
	{
		GameObject[] all = EngineHost.AllObjects().Where(o => o.activeInHierarchy).ToArray();
		UIMainMenu menu = Main.mGlobal != null ? Main.mGlobal.uiMainMenu : null;
		var panels = menu == null ? Enumerable.Empty<GameObject>()
			: menu.screens.Select(s => s.panel).Append(menu.mUpgradeGarage.gameObject).Where(p => p != null && p.activeInHierarchy).Distinct();
		output.WriteLine("screens: " + string.Join(", ", panels.Select(p => p.name)));
		GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
		output.WriteLine("selected: " + (selected != null ? selected.name : "none"));
		foreach (GameObject o in all)
		{
			Vector3 p = o.transform.position;
			if (!(o.transform is RectTransform) || p.x < -1f || p.x > UnityEngine.Screen.width + 1f || p.y < -1f || p.y > UnityEngine.Screen.height + 1f) continue;
			Text text = o.GetComponent<Text>();
			if (text != null && text.enabled && text.color.a > 0f && !string.IsNullOrEmpty(text.text))
				output.WriteLine("  " + o.name + ": " + text.text.Replace("\n", " | "));
			Toggle toggle = o.GetComponent<Toggle>();
			if (toggle != null && toggle.enabled)
				output.WriteLine("  [" + (toggle.isOn ? "x" : " ") + "] " + o.name);
			Slider slider = o.GetComponent<Slider>();
			if (slider != null && slider.enabled)
				output.WriteLine("  " + o.name + " = " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
		}
	}
}
