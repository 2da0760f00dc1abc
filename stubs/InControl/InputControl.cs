// Replacement for the InControl input library's controls: plain per-frame state. A control holds this frame's
// value and last frame's; pressed / was-pressed / was-released are worked out from the two.
using System;
using UnityEngine;

namespace InControl
{
    public enum InputControlType
    {
        Action1, Action2, Action3, Action4,
        LeftBumper, RightBumper, LeftTrigger, RightTrigger,
        LeftStickButton, RightStickButton, Back,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight,
        LeftStickX, LeftStickY, RightStickX, RightStickY,
    }

    public class InputControl
    {
        // A value past this counts as pressed (keys give 0 or 1; a half-pushed stick is not a press).
        const float pressThreshold = 0.5f;

        public float Value { get; private set; }
        float lastValue;

        public bool IsPressed => Math.Abs(Value) >= pressThreshold;
        bool LastState => Math.Abs(lastValue) >= pressThreshold;
        public bool WasPressed => IsPressed && !LastState;
        public bool WasReleased => !IsPressed && LastState;

        internal void UpdateWithValue(float value)
        {
            lastValue = Value;
            Value = value;
        }

        public static implicit operator bool(InputControl control) => control.IsPressed;
    }

    /// A stick or pad seen as two axes, over four directional controls.
    public class TwoAxisInputControl
    {
        public readonly InputControl Up, Down, Left, Right;

        internal TwoAxisInputControl(InputControl up, InputControl down, InputControl left, InputControl right)
        {
            Up = up; Down = down; Left = left; Right = right;
        }

        public float X => Right.Value - Left.Value;
        public float Y => Up.Value - Down.Value;
        public Vector2 Value => new Vector2(X, Y);
        public Vector2 Vector => Value;
    }
}
