// Replacement for the InControl input library's UI input module: each frame the event system calls Process, which
// sends Submit (Action1 pressed), else Cancel (Action2 pressed), else Move (Direction pressed, repeated while held)
// from the active device to the selected object.
using UnityEngine;
using UnityEngine.EventSystems;

namespace InControl
{
    public class InControlInputModule : BaseInputModule
    {
        const float repeatDelay = 0.5f, repeatInterval = 0.1f;
        float repeatTimer;   // time left before a held direction moves again

        public override void Process()
        {
            GameObject selected = eventSystem.currentSelectedGameObject;
            InputDevice device = InputManager.ActiveDevice;
            if (device.Action1.WasPressed)
                ExecuteEvents.Execute(selected, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
            else if (device.Action2.WasPressed)
                ExecuteEvents.Execute(selected, new BaseEventData(eventSystem), ExecuteEvents.cancelHandler);
            else
                Move(device.Direction, selected);
        }

        void Move(TwoAxisInputControl direction, GameObject selected)
        {
            MoveDirection dir = direction.Up ? MoveDirection.Up : direction.Down ? MoveDirection.Down
                : direction.Left ? MoveDirection.Left : direction.Right ? MoveDirection.Right : MoveDirection.None;
            if (dir == MoveDirection.None)
                return;
            if (direction.Up.WasPressed || direction.Down.WasPressed || direction.Left.WasPressed || direction.Right.WasPressed)
                repeatTimer = repeatDelay;
            else if ((repeatTimer -= Time.unscaledDeltaTime) <= 0f)
                repeatTimer = repeatInterval;
            else
                return;
            ExecuteEvents.Execute(selected, new AxisEventData(eventSystem) { moveDir = dir }, ExecuteEvents.moveHandler);
        }
    }
}
