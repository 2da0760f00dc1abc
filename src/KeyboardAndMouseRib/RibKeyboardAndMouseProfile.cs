/*
 * Defines an InControl custom device profile that lets keyboard keys stand in for gamepad
 * controls. ButtonMappings bind keys to face buttons, bumpers and stick clicks, and AnalogMappings
 * bind keys to stick directions, D-pad directions, triggers and Back. Several keys feed more than
 * one control, and some controls are fed by more than one key.
 */
using InControl;
using UnityEngine; 

namespace KeyboardAndMouseRib
{
  
	/// This is a keyboard and mouse combo profile.
	public class RibKeyboardAndMouseProfile : InControl.CustomInputDeviceProfile
	{
		/// <summary>
		/// All mappings are fixed in the constructor, and nothing in this class changes them
		/// afterwards.
		/// </summary>
		public RibKeyboardAndMouseProfile()
		{
			// Name and Meta are descriptive strings; the bindings come only from the two mapping
			// arrays set below.
			Name = "Keyboard/Mouse";
			Meta = "A keyboard and mouse combination profile appropriate for FPS.";

			// Shared keys here: Space drives both Action4 and the right stick click, C drives both
			// Action2 and Action3, and Z and Return both drive Action1, so one key press can reach
			// two game actions.
			ButtonMappings = new[]
			{
				new InputControlMapping
				{
					// Handle is only a label; Target decides which gamepad control the key
					// imitates, which is why the two entries labelled Select both feed Action1.
					Handle = "Select",
					Target = InputControlType.Action1,
					Source = KeyCodeButton( KeyCode.Z )
				},
				new InputControlMapping
				{
					Handle = "Jump",
					Target = InputControlType.Action4,
					Source = KeyCodeButton( KeyCode.Space )
				},
				new InputControlMapping
				{
					Handle = "Flip Cam",
					Target = InputControlType.RightStickButton,
					Source = KeyCodeButton( KeyCode.Space )
				},
				new InputControlMapping
				{
					Handle = "Back",
					Target = InputControlType.Action2,
					Source = KeyCodeButton( KeyCode.C )
				},
				new InputControlMapping
				{
					Handle = "Zoom",
					Target = InputControlType.LeftStickButton,
					Source = KeyCodeButton( KeyCode.S )
				},
				new InputControlMapping
				{
					Handle = "Dodge Left",
					Target = InputControlType.LeftBumper,
					Source = KeyCodeComboButton( KeyCode.B )
				},
				new InputControlMapping
				{
					Handle = "Dodge Right",
					Target = InputControlType.RightBumper,
					Source = KeyCodeComboButton( KeyCode.V )
				},
				new InputControlMapping
				{
					Handle = "Select",
					Target = InputControlType.Action1,
					Source = KeyCodeComboButton( KeyCode.Return )
				},
				new InputControlMapping
				{
					Handle = "Handbrake",
					Target = InputControlType.Action3,
					Source = KeyCodeComboButton( KeyCode.C )
				}
			};

			// Opposite directions of a stick use separate entries, such as UpArrow for LeftStickUp
			// and DownArrow for LeftStickDown, and triggers and Back are bound here alongside the
			// directions.
			AnalogMappings = new[]
			{
				new InputControlMapping
				{
					// Each arrow key also drives the matching D-pad direction, and I, J, K and L
					// steer the right stick; X and A both feed LeftTrigger, D feeds RightTrigger,
					// and Tab feeds Back.
					Handle = "Move Up",
					Target = InputControlType.LeftStickUp,
					Source = KeyCodeButton( KeyCode.UpArrow ),
				},
				new InputControlMapping
				{
					Handle = "Move Down",
					Target = InputControlType.LeftStickDown,
					Source = KeyCodeButton( KeyCode.DownArrow ),
				},
				new InputControlMapping
				{
					Handle = "Move Left",
					Target = InputControlType.LeftStickLeft,
					Source = KeyCodeButton( KeyCode.LeftArrow )
				},
				new InputControlMapping
				{
					Handle = "Move Right",
					Target = InputControlType.LeftStickRight,
					Source = KeyCodeButton( KeyCode.RightArrow )
				},
				new InputControlMapping
				{
					Handle = "Zoom",
					Target = InputControlType.DPadUp,
					Source = KeyCodeButton( KeyCode.UpArrow )
				},
				new InputControlMapping
				{
					Handle = "Zoom",
					Target = InputControlType.DPadRight,
					Source = KeyCodeButton( KeyCode.RightArrow )
				},
				new InputControlMapping
				{
					Handle = "Zoom",
					Target = InputControlType.DPadLeft,
					Source = KeyCodeButton( KeyCode.LeftArrow )
				},
				new InputControlMapping
				{
					Handle = "Zoom",
					Target = InputControlType.DPadDown,
					Source = KeyCodeButton( KeyCode.DownArrow )
				},
				new InputControlMapping
				{
					Handle = "Look Up",
					Target = InputControlType.RightStickUp,
					Source = KeyCodeButton( KeyCode.I ),
				},
				new InputControlMapping
				{
					Handle = "Look Down",
					Target = InputControlType.RightStickDown,
					Source = KeyCodeButton( KeyCode.K ),
				},
				new InputControlMapping
				{
					Handle = "Look left",
					Target = InputControlType.RightStickLeft,
					Source = KeyCodeButton( KeyCode.J )
				},
				new InputControlMapping
				{
					Handle = "Look right",
					Target = InputControlType.RightStickRight,
					Source = KeyCodeButton( KeyCode.L )
				},
				new InputControlMapping
				{
					Handle = "Handbrake",
					Target = InputControlType.LeftTrigger,
					Source = KeyCodeButton( KeyCode.X )
				},
				new InputControlMapping
				{
					Handle = "ForwardReplay",
					Target = InputControlType.RightTrigger,
					Source = KeyCodeButton( KeyCode.D )
				},
				new InputControlMapping
				{
					Handle = "BackwardReplay",
					Target = InputControlType.LeftTrigger,
					Source = KeyCodeButton( KeyCode.A )
				},
				new InputControlMapping
				{
					Handle = "ResetVROrientation",
					Target = InputControlType.Back,
					Source = KeyCodeButton( KeyCode.Tab )
				}
			};
		}
	}
}
