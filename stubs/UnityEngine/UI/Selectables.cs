// Stand-in for the engine's UI controls (UnityEngine.UI): selection, navigation between controls, and the controls'
// values and events (Submit presses a button or flips a toggle; Move navigates, or steps a slider).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    public class Selectable : MonoBehaviour, IMoveHandler
    {
        static readonly List<Selectable> active = new List<Selectable>();

        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };

        protected virtual void OnEnable() { if (!active.Contains(this)) active.Add(this); }
        protected virtual void OnDisable() => active.Remove(this);

        internal bool CanUse => isActiveAndEnabled && interactable;

        // Explicit targets if set that way; otherwise the nearest usable control lying in that direction.
        Selectable Find(Vector3 dir, Func<Navigation, Selectable> explicitTarget)
        {
            var nav = navigation;
            if (nav.mode == Navigation.Mode.Explicit) return explicitTarget(nav);
            bool horizontal = dir.x != 0;
            if (nav.mode == Navigation.Mode.None || (nav.mode == Navigation.Mode.Horizontal && !horizontal)
                || (nav.mode == Navigation.Mode.Vertical && horizontal)) return null;
            Vector3 from = transform.position, d = transform.rotation * dir;
            Selectable best = null; float bestScore = float.MaxValue;
            active.RemoveAll(s => !s);
            foreach (var s in active)
            {
                if (s == this || !s.CanUse || s.navigation.mode == Navigation.Mode.None) continue;
                Vector3 to = s.transform.position - from;
                float along = Vector3.Dot(to, d);
                if (along <= 0) continue;
                float score = to.sqrMagnitude / along; // near and straight ahead scores lowest
                if (score < bestScore) { bestScore = score; best = s; }
            }
            return best;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Up: next = Find(Vector3.up, n => n.selectOnUp); break;
                case MoveDirection.Down: next = Find(Vector3.down, n => n.selectOnDown); break;
                case MoveDirection.Left: next = Find(Vector3.left, n => n.selectOnLeft); break;
                case MoveDirection.Right: next = Find(Vector3.right, n => n.selectOnRight); break;
            }
            if (next != null && next.CanUse) next.Select();
        }
    }

    public class Button : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        void Press() { if (CanUse) onClick.Invoke(); }
        public void OnSubmit(BaseEventData eventData) => Press();
        public void OnPointerClick(PointerEventData eventData) => Press();
    }

    public class Toggle : Selectable, ISubmitHandler, IPointerClickHandler
    {
        bool on = true;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }

        void Flip() { if (CanUse) isOn = !isOn; }
        public void OnSubmit(BaseEventData eventData) => Flip();
        public void OnPointerClick(PointerEventData eventData) => Flip();
    }

    public class Slider : Selectable
    {
        float min, max = 1f, val;
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();
        public bool wholeNumbers { get; set; }
        public float minValue { get => min; set { min = value; this.value = val; } }
        public float maxValue { get => max; set { max = value; this.value = val; } }

        // Kept within min..max (rounded when whole numbers); a change calls onValueChanged.
        public float value
        {
            get => val;
            set
            {
                float v = Mathf.Clamp(value, min, max);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == val) return;
                val = v;
                onValueChanged.Invoke(v);
            }
        }

        // Left/right step the value (a tenth of the range, or 1 for whole numbers); up/down navigate.
        public override void OnMove(AxisEventData eventData)
        {
            // Left and right always step the value here; in Unity they step a horizontal slider
            // only when its navigation finds no control on that side, and up and down step a
            // vertical one.
            bool left = eventData.moveDir == MoveDirection.Left;
            if (CanUse && (left || eventData.moveDir == MoveDirection.Right))
            {
                float step = wholeNumbers ? 1f : (max - min) * 0.1f;
                value += left ? -step : step;
            }
            else base.OnMove(eventData);
        }
    }

    public class Dropdown : Selectable, ISubmitHandler, ICancelHandler, IPointerClickHandler
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        /// <summary>
        /// No list object is built in this stub; Unity's Dropdown creates its list from a template
        /// when shown, and the items take selection as toggles.
        /// </summary>
        int val, highlighted = -1; // highlighted >= 0 while the list is open
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();
        public Text captionText { get; set; }

        public int value
        {
            get => val;
            set
            {
                int v = Math.Max(0, Math.Min(value, options.Count - 1));
                if (v == val) return;
                val = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = val < options.Count ? options[val].text : "";
        }
        public void AddOptions(List<string> texts) { options.AddRange(texts.Select(t => new OptionData(t))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); val = 0; RefreshShownValue(); }

        // Submit opens the list; while open, up/down move the highlight, Submit picks it and Cancel closes the list.
        public void OnSubmit(BaseEventData eventData)
        {
            if (!CanUse) return;
            if (highlighted < 0) { highlighted = val; return; }
            int pick = highlighted;
            highlighted = -1;
            value = pick;
        }
        public void OnPointerClick(PointerEventData eventData) => OnSubmit(eventData);
        public void OnCancel(BaseEventData eventData) => highlighted = -1;
        public override void OnMove(AxisEventData eventData)
        {
            if (highlighted < 0) { base.OnMove(eventData); return; }
            if (eventData.moveDir == MoveDirection.Up) highlighted = Math.Max(0, highlighted - 1);
            if (eventData.moveDir == MoveDirection.Down) highlighted = Math.Min(options.Count - 1, highlighted + 1);
        }
    }

    /// <summary>
    /// Submit here ends the edit at once, even when the field is not interactable, while Unity's
    /// InputField starts editing on Submit and calls onEndEdit when editing stops.
    /// </summary>
    public class InputField : Selectable, ISubmitHandler
    {
        public enum ContentType { Standard = 0, DecimalNumber = 3 }

        string txt = "";
        public ContentType contentType { get; set; }
        public Text textComponent { get; set; }
        // Called with the text when an edit ends (the typed entry is done).
        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();

        // The shown text follows.
        public string text
        {
            get => txt;
            set { txt = value ?? ""; if (textComponent != null) textComponent.text = txt; }
        }

        // Submit (Return) on the selected field ends its edit.
        public void OnSubmit(BaseEventData eventData) => onEndEdit.Invoke(text);
    }

    /// <summary>
    /// Empty in this stub: no content, scrolling or scrollbars, unlike Unity's ScrollRect.
    /// </summary>
    public class ScrollRect : MonoBehaviour { }
}
