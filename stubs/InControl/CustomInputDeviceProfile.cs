// Replacement for the InControl input library's custom device profiles: a profile lists mappings from sources
// (keys) to controls; UnityInputDevice is the device such a profile drives, reading the engine's key states.
using System;
using UnityEngine;

namespace InControl
{
    public interface InputControlSource
    {
        float GetValue();
    }

    /// Down while any of its keys is held (allKeys false) or while all of them are (a combo).
    public class KeyCodeSource : InputControlSource
    {
        readonly KeyCode[] keys;
        readonly bool allKeys;

        public KeyCodeSource(KeyCode[] keys, bool allKeys)
        {
            this.keys = keys;
            this.allKeys = allKeys;
        }

        public float GetValue()
        {
            bool down = allKeys ? Array.TrueForAll(keys, Input.GetKey) : Array.Exists(keys, Input.GetKey);
            return down ? 1f : 0f;
        }
    }

    public class InputControlMapping
    {
        public string Handle;   // a label only
        public InputControlType Target;
        public InputControlSource Source;
    }

    public class CustomInputDeviceProfile
    {
        public string Name;
        public string Meta;
        public InputControlMapping[] ButtonMappings = new InputControlMapping[0];
        public InputControlMapping[] AnalogMappings = new InputControlMapping[0];

        protected static InputControlSource KeyCodeButton(params KeyCode[] keys) => new KeyCodeSource(keys, false);
        protected static InputControlSource KeyCodeComboButton(params KeyCode[] keys) => new KeyCodeSource(keys, true);
    }

    /// A device driven by a profile: each control takes the largest value of the sources mapped to it.
    public class UnityInputDevice : InputDevice
    {
        readonly CustomInputDeviceProfile profile;

        public UnityInputDevice(CustomInputDeviceProfile profile) : base(profile.Name)
        {
            this.profile = profile;
        }

        protected override void ReadValues(float[] values)
        {
            foreach (var mappings in new[] { profile.ButtonMappings, profile.AnalogMappings })
                foreach (InputControlMapping mapping in mappings)
                    values[(int)mapping.Target] = Math.Max(values[(int)mapping.Target], mapping.Source.GetValue());
        }
    }
}
