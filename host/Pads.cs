// Game pads plugged into the machine: "pad N CONTROL" presses a control (an InControl.InputControlType name, e.g.
// Action1, DPadRight) on pad N for one frame, then lets it go for one frame. Pads 1..N are plugged in (attached to
// InControl's InputManager as further devices beside the keyboard) the first time a command names them.
// "pad N hold CONTROL" / "pad N release CONTROL" keep a control down / let it go (no frame runs).
using System;
using System.Collections.Generic;
using System.IO;
using InControl;
using UnityEngine;

public static class Pads
{
	static readonly List<VirtualDevice> pads = new List<VirtualDevice>();

	public static void Command(string arg, TextWriter output)
	{
		string[] parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string hold = parts.Length == 3 && (parts[1] == "hold" || parts[1] == "release") ? parts[1] : null;
		if (parts.Length != (hold == null ? 2 : 3) || !int.TryParse(parts[0], out int n) || n < 1 || !Enum.TryParse(parts[parts.Length - 1], true, out InputControlType control))
		{
			output.WriteLine("usage: pad N CONTROL / pad N hold CONTROL / pad N release CONTROL");
			return;
		}
		while (pads.Count < n)
		{
			VirtualDevice pad = new VirtualDevice("Pad " + (pads.Count + 1));
			InputManager.AttachDevice(pad);
			pads.Add(pad);
		}
		if (hold != null)
		{
			pads[n - 1].SetValue(control, hold == "hold" ? 1f : 0f);
			return;
		}
		pads[n - 1].SetValue(control, 1f);
		EngineHost.Frame();
		pads[n - 1].SetValue(control, 0f);
		EngineHost.Frame();
	}
}
