// Game pads plugged into the machine: "pad N CONTROL" presses a control (an InControl.InputControlType name, e.g.
// Action1, DPadRight) on pad N for one frame, then lets it go for one frame. Pads 1..N are plugged in (attached to
// InControl's InputManager as further devices beside the keyboard) the first time a command names them.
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
		if (parts.Length != 2 || !int.TryParse(parts[0], out int n) || n < 1 || !Enum.TryParse(parts[1], true, out InputControlType control))
		{
			output.WriteLine("usage: pad N CONTROL");
			return;
		}
		while (pads.Count < n)
		{
			VirtualDevice pad = new VirtualDevice("Pad " + (pads.Count + 1));
			InputManager.AttachDevice(pad);
			pads.Add(pad);
		}
		pads[n - 1].SetValue(control, 1f);
		EngineHost.Frame();
		pads[n - 1].SetValue(control, 0f);
		EngineHost.Frame();
	}
}
