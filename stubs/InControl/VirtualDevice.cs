// Replacement for the InControl input library's devices for game pads: a pad with no hardware behind it, whose
// controls take the values set on it (the host plugs such pads in and sets them from typed commands).
using System;

namespace InControl
{
    public class VirtualDevice : InputDevice
    {
        readonly float[] set = new float[Enum.GetValues(typeof(InputControlType)).Length];

        public VirtualDevice(string name) : base(name) { }

        public void SetValue(InputControlType type, float value) => set[(int)type] = value;

        protected override void ReadValues(float[] values) => set.CopyTo(values, 0);
    }
}
