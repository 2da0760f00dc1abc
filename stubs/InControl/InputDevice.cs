// Replacement for the InControl input library's device: one control per InputControlType, updated once per frame
// by InputManager from the values the device reads (a profile-driven device reads the engine's key states).
using System;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        // What InputManager.ActiveDevice is while no device is attached: every control stays at rest.
        public static readonly InputDevice Null = new InputDevice("None");

        static readonly InputControlType[] buttons =
        {
            InputControlType.Action1, InputControlType.Action2, InputControlType.Action3, InputControlType.Action4,
            InputControlType.LeftBumper, InputControlType.RightBumper,
            InputControlType.LeftStickButton, InputControlType.RightStickButton, InputControlType.Back,
        };

        public string Name { get; protected set; }

        readonly InputControl[] controls = new InputControl[Enum.GetValues(typeof(InputControlType)).Length];
        public readonly TwoAxisInputControl LeftStick, RightStick, DPad, Direction;
        public readonly InputControl AnyButton = new InputControl();

        public InputDevice(string name)
        {
            Name = name;
            for (int i = 0; i < controls.Length; i++)
                controls[i] = new InputControl();
            LeftStick = new TwoAxisInputControl(LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight);
            RightStick = new TwoAxisInputControl(RightStickUp, RightStickDown, RightStickLeft, RightStickRight);
            DPad = new TwoAxisInputControl(DPadUp, DPadDown, DPadLeft, DPadRight);
            Direction = new TwoAxisInputControl(new InputControl(), new InputControl(), new InputControl(), new InputControl());
        }

        public InputControl GetControl(InputControlType type) => controls[(int)type];

        public InputControl Action1 => GetControl(InputControlType.Action1);
        public InputControl Action2 => GetControl(InputControlType.Action2);
        public InputControl Action3 => GetControl(InputControlType.Action3);
        public InputControl Action4 => GetControl(InputControlType.Action4);
        public InputControl LeftBumper => GetControl(InputControlType.LeftBumper);
        public InputControl RightBumper => GetControl(InputControlType.RightBumper);
        public InputControl LeftTrigger => GetControl(InputControlType.LeftTrigger);
        public InputControl RightTrigger => GetControl(InputControlType.RightTrigger);
        public InputControl DPadUp => GetControl(InputControlType.DPadUp);
        public InputControl DPadDown => GetControl(InputControlType.DPadDown);
        public InputControl DPadLeft => GetControl(InputControlType.DPadLeft);
        public InputControl DPadRight => GetControl(InputControlType.DPadRight);
        public InputControl LeftStickUp => GetControl(InputControlType.LeftStickUp);
        public InputControl LeftStickDown => GetControl(InputControlType.LeftStickDown);
        public InputControl LeftStickLeft => GetControl(InputControlType.LeftStickLeft);
        public InputControl LeftStickRight => GetControl(InputControlType.LeftStickRight);
        public InputControl RightStickUp => GetControl(InputControlType.RightStickUp);
        public InputControl RightStickDown => GetControl(InputControlType.RightStickDown);
        public InputControl RightStickLeft => GetControl(InputControlType.RightStickLeft);
        public InputControl RightStickRight => GetControl(InputControlType.RightStickRight);
        public InputControl LeftStickX => GetControl(InputControlType.LeftStickX);
        public InputControl LeftStickY => GetControl(InputControlType.LeftStickY);
        public InputControl RightStickX => GetControl(InputControlType.RightStickX);
        public InputControl RightStickY => GetControl(InputControlType.RightStickY);

        /// Fills values[(int)type] for the controls this device drives; the base device drives none.
        protected virtual void ReadValues(float[] values) { }

        /// One frame: the read controls take their new values, then the axes, Direction and AnyButton follow them.
        /// Returns whether anything was pressed this frame.
        internal bool Update()
        {
            var values = new float[controls.Length];
            ReadValues(values);
            // The types before LeftStickX are read; the four axes after it are worked out from the stick halves.
            for (int i = 0; i < (int)InputControlType.LeftStickX; i++)
                controls[i].UpdateWithValue(values[i]);
            LeftStickX.UpdateWithValue(LeftStick.X);
            LeftStickY.UpdateWithValue(LeftStick.Y);
            RightStickX.UpdateWithValue(RightStick.X);
            RightStickY.UpdateWithValue(RightStick.Y);

            // Direction is the D-pad while it is held, else the left stick.
            Vector2 dir = DPad.Value != Vector2.zero ? DPad.Value : LeftStick.Value;
            Direction.Up.UpdateWithValue(Math.Max(0f, dir.y));
            Direction.Down.UpdateWithValue(Math.Max(0f, -dir.y));
            Direction.Left.UpdateWithValue(Math.Max(0f, -dir.x));
            Direction.Right.UpdateWithValue(Math.Max(0f, dir.x));

            AnyButton.UpdateWithValue(Array.Exists(buttons, b => GetControl(b).IsPressed) ? 1f : 0f);

            return Array.Exists(controls, c => c.WasPressed);
        }
    }
}
