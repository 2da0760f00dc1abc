// Stand-in engine internals: finds methods by name (public or private, cached per type) and calls them as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // argCount -1: any; 0 or 1: that many parameters
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            if (cache.TryGetValue((type, name, argCount), out var found)) return found;
            MethodInfo best = null;
            for (var t = type; t != null && best == null && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition)
                    {
                        int n = m.GetParameters().Length;
                        if (n == argCount) { best = m; break; }
                        if (argCount == -1 && n <= 1 && best == null) best = m;
                    }
            return cache[(type, name, argCount)] = best;
        }

        internal static object Invoke(MethodInfo m, object target, object arg)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name, 0);
            if (m != null) Invoke(m, mb, null);
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var m = (value != null ? Find(c.GetType(), name, 1) : null) ?? Find(c.GetType(), name, -1);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                object arg = ps.Length == 1 && value == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : value;
                Invoke(m, c, arg);
            }
            return any;
        }
    }
}
