// Replacement for the InControl input library's scene component: on enable it attaches a device for each custom
// profile named in customProfiles (full type names, as the editor lists them), and each frame it updates InputManager.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class InControlManager : MonoBehaviour
    {
        public List<string> customProfiles = new List<string>();
        readonly List<InputDevice> attached = new List<InputDevice>();

        void OnEnable()
        {
            foreach (string typeName in customProfiles)
            {
                Type type = null;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    type ??= assembly.GetType(typeName);
                if (type == null)
                {
                    Debug.LogError("InControlManager: no profile type " + typeName);
                    continue;
                }
                var device = new UnityInputDevice((CustomInputDeviceProfile)Activator.CreateInstance(type));
                InputManager.AttachDevice(device);
                attached.Add(device);
            }
        }

        void OnDisable()
        {
            foreach (InputDevice device in attached)
                InputManager.DetachDevice(device);
            attached.Clear();
        }

        void Update()
        {
            InputManager.Update();
        }
    }
}
