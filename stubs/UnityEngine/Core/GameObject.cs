// Stand-in for the engine's GameObject: a named, tagged, layered holder of components in a Transform hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfFlag = true, prefab;
        internal Scene sceneOf;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            prefab = Engine.prefabDepth > 0;
            sceneOf = Engine.sceneForNew;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            this.components.Add(tr);
            if (!prefab) Engine.objects.Add(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any tag is accepted here, and null becomes "Untagged"; Unity throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
        public bool CompareTag(string t) => tagName == t;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get { for (var t = tr; t != null; t = t.parentTr) if (!t.go.activeSelfFlag) return false; return true; }
        }
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(tr)) return tr;
                var nt = (Transform)Activator.CreateInstance(type, true);
                nt.CopyFrom(tr); nt.go = this;
                components[components.IndexOf(tr)] = nt; tr = nt;
                return nt;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            // [DisallowMultipleComponent] is not checked here, so a second component of such a
            // type is added; Unity refuses to add it.
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            SerializedDefaults.Fill(c);
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.Added(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t)
        {
            foreach (var c in components) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type t) => components.Where(c => t.IsInstanceOfType(c) && !c.destroyed).ToArray();

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var ch in tr.children.ToArray())
                foreach (var g in ch.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public Component GetComponentInChildren(Type t, bool includeInactive = false) =>
            GetComponentsInChildren(t, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
        {
            var found = new List<Component>();
            if (includeInactive || activeInHierarchy) Collect(t, includeInactive, found);
            return found.ToArray();
        }
        // Own components, then each child's subtree in order (an active parent's child is active when it is active itself).
        void Collect(Type t, bool includeInactive, List<Component> found)
        {
            foreach (var c in components) if (t.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            foreach (var ch in tr.children) if (includeInactive || ch.go.activeSelfFlag) ch.go.Collect(t, includeInactive, found);
        }
        public T GetComponentInParent<T>()
        {
            for (var p = tr; p != null; p = p.parent)
                if (p.gameObject.activeInHierarchy && p.gameObject.GetComponent(typeof(T)) is Component c) return (T)(object)c;
            return default;
        }

        public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, method, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                // a path: its first part is any object of that name, or a root when the path starts with '/'
                string[] parts = name.TrimStart('/').Split('/', 2);
                foreach (var r in Engine.Live().Where(g => g.name == parts[0] && (name[0] != '/' || g.tr.parent == null)))
                {
                    var t = parts.Length > 1 ? r.tr.Find(parts[1]) : r.tr;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
