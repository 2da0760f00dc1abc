// Stand-in engine internals: Instantiate's copy of a hierarchy, and the defaults a newly added component's serialized fields get.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Type[] bookkeeping = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Engine.BeginBuild();
            try
            {
                var gos = new List<(GameObject from, GameObject to)>();
                GameObject root = CloneTree(src, null, gos, map);
                root.name = src.name + "(Clone)";
                root.tr.localPosition = src.tr.position; root.tr.localRotation = src.tr.rotation; root.tr.localScale = src.tr.lossyScale;
                foreach (var (from, to) in gos)
                    foreach (var c in from.components)
                        if (!(c is Transform) && !c.destroyed)
                        {
                            var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                            nc.go = to; to.components.Add(nc); map[c] = nc;
                        }
                foreach (var (from, _) in gos)
                    foreach (var c in from.components)
                        if (!c.destroyed) CopyFields(c, (Component)map[c], map);
                if (parent != null) root.tr.SetParent(parent, true);
                if (pos != null) { root.tr.position = pos.Value; root.tr.rotation = rot.Value; }
                foreach (var (_, to) in gos)
                    foreach (var mb in to.components.OfType<MonoBehaviour>().ToList()) Engine.Added(mb);
                return (Object)map[original];
            }
            finally { Engine.EndBuild(); }
        }

        static GameObject CloneTree(GameObject src, Transform parent, List<(GameObject, GameObject)> gos, Dictionary<object, object> map)
        {
            var g = src.tr is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            g.tag = src.tag; g.layer = src.layer; g.activeSelfFlag = src.activeSelfFlag; g.isStatic = src.isStatic;
            map[src] = g; map[src.tr] = g.tr;
            gos.Add((src, g));
            if (parent != null) { g.tr.parentTr = parent; parent.children.Add(g.tr); }
            g.tr.localPosition = src.tr.localPosition; g.tr.localRotation = src.tr.localRotation; g.tr.localScale = src.tr.localScale;
            foreach (var ch in src.tr.children) if (!ch.destroyed) CloneTree(ch.gameObject, g.tr, gos, map);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (bookkeeping.Contains(t)) continue;
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(Inst))
                {
                    // The engine copies serialized fields only: the others keep what the new instance's initializers gave.
                    if (!engineType && !SerializedDefaults.IsSerialized(f)) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object v, Dictionary<object, object> map) =>
            v is Object && map.TryGetValue(v, out var m) ? m : v;

        static object Copy(object v, Dictionary<object, object> map)
        {
            // Delegates pass on as the same instance here; Unity does not serialize a delegate
            // field, so its clone keeps the value the initializer gave.
            if (v == null || v is string || v is Delegate) return v;
            if (v is Object) return Remap(v, map);
            // An instance reached twice is copied once and stays shared here; Unity's serializer
            // gives each field its own copy of a plain [Serializable] object unless the field is
            // [SerializeReference].
            if (map.TryGetValue(v, out var done)) return done;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Assembly == typeof(Object).Assembly)) return v;
            // Arrays of arrays are copied here too, though Unity does not serialize them.
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(Copy(e, map));
                return nl;
            }
            // A type Unity does not serialize, such as a Dictionary or a class without
            // [Serializable], passes on as the same instance here, where Unity keeps the clone's
            // initializer value.
            if (!t.IsSerializable || typeof(IEnumerable).IsAssignableFrom(t)) return v;
            object n = RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) map[v] = n;
            for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Inst)) f.SetValue(n, Copy(f.GetValue(v), map));
            return n;
        }
    }

    internal static class SerializedDefaults
    {
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static bool IsUserClass(Type t) =>
            t.IsClass && t.IsSerializable && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;

        // Public or [SerializeField] fields left null: strings "", arrays and lists empty, [Serializable] classes a new instance.
        internal static void Fill(object o, int depth = 0)
        {
            if (depth > 7) return;
            for (var t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(o) != null) continue;
                    Type ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (IsUserClass(ft)) { v = Activator.CreateInstance(ft); Fill(v, depth + 1); }
                    if (v != null) f.SetValue(o, v);
                }
        }
    }
}
