// Replacement for the InControl input library's manager: the attached devices, the one last used, and the
// per-frame update (called by InControlManager each frame).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    public static class InputManager
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();

        public static readonly ReadOnlyCollection<InputDevice> Devices = devices.AsReadOnly();

        /// The device that last had a control pressed; the first attached one until then.
        public static InputDevice ActiveDevice { get; private set; } = InputDevice.Null;

        public static void AttachDevice(InputDevice device)
        {
            devices.Add(device);
            if (ActiveDevice == InputDevice.Null)
                ActiveDevice = device;
        }

        public static void DetachDevice(InputDevice device)
        {
            devices.Remove(device);
            if (ActiveDevice == device)
                ActiveDevice = devices.Count > 0 ? devices[0] : InputDevice.Null;
        }

        public static void Update()
        {
            foreach (InputDevice device in devices)
                if (device.Update())
                    ActiveDevice = device;
        }
    }
}
