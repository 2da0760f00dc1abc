// Stand-in for the engine's event system (UnityEngine.EventSystems): the selected object, the input module's
// per-frame Process, and calls of the UI handler interfaces on a target object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        public EventSystem eventSystem { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public MoveDirection moveDir { get; set; } = MoveDirection.None;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public delegate void EventFunction<T>(T handler, BaseEventData eventData);

    public static class ExecuteEvents
    {
        public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);
        public static EventFunction<ICancelHandler> cancelHandler => (h, d) => h.OnCancel(d);
        public static EventFunction<IMoveHandler> moveHandler => (h, d) => h.OnMove((AxisEventData)d);
        public static EventFunction<ISelectHandler> selectHandler => (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler => (h, d) => h.OnDeselect(d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);

        // Calls the handler on every enabled component of the target that implements T; true if any did. A
        // handler's exception is logged and the others still run.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = target.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).ToList();
            foreach (var h in handlers)
            {
                try { functor((T)(object)h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }
    }

    // The UI input reader: the event system calls Process once a frame on its enabled module.
    public abstract class BaseInputModule : MonoBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public abstract void Process();
    }

    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        bool started;

        public static EventSystem current { get { systems.RemoveAll(s => !s); return systems.Count > 0 ? systems[0] : null; } }
        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        void OnDisable() => systems.Remove(this);

        // Deselects the old object and selects the new one, each told through its handlers.
        public void SetSelectedGameObject(GameObject selected)
        {
            // There is no guard against selecting again from inside a select or deselect handler;
            // Unity's event system logs an error and ignores such a nested call.
            if (selected == currentSelectedGameObject) return;
            var old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (old) ExecuteEvents.Execute(old, new BaseEventData(this), ExecuteEvents.deselectHandler);
            if (selected) ExecuteEvents.Execute(selected, new BaseEventData(this), ExecuteEvents.selectHandler);
        }

        /// <summary>
        /// Only Process is called on the module here; Unity's event system also calls UpdateModule,
        /// ShouldActivateModule, ActivateModule and DeactivateModule to pick and switch modules.
        /// </summary>
        void Update()
        {
            if (current != this) return;
            var module = GetComponents<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled);
            if (module == null) return;
            if (!started) { started = true; if (currentSelectedGameObject == null) SetSelectedGameObject(firstSelectedGameObject); }
            module.Process();
        }

        // The UI graphics under the pointer (screen-space UI: a rect's world corners are pixels), topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // No raycaster components are asked here: every Graphic found is tested in reversed
            // FindObjectsOfType order, while Unity asks each active raycaster and sorts the hits
            // by sort order and depth.
            raycastResults.Clear();
            var p = eventData.position;
            foreach (Graphic g in Object.FindObjectsOfType<Graphic>().Reverse())
            {
                if (!g.raycastTarget || !(g.transform is RectTransform rt)) continue;
                Rect r = rt.rect;
                Vector3 a = rt.TransformPoint(new Vector3(r.x, r.y, 0)), b = rt.TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
                if (p.x >= Math.Min(a.x, b.x) && p.x <= Math.Max(a.x, b.x) && p.y >= Math.Min(a.y, b.y) && p.y <= Math.Max(a.y, b.y))
                    raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}
