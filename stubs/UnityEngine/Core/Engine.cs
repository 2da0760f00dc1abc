// Stand-in engine internals: the object registry, lifecycle calls, destroys and the frame loop behind EngineHost.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static int prefabDepth, buildDepth;
        internal static Scene sceneForNew;
        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static readonly List<Object> toDestroy = new List<Object>();

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && !g.prefab);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive = false)
        {
            if (typeof(GameObject).IsAssignableFrom(type)) return Live().Where(g => includeInactive || g.activeInHierarchy);
            return Live().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        // ---- lifecycle ----
        internal static void Added(MonoBehaviour mb)
        {
            if (mb.go.prefab) return;
            behaviours.Add(mb);
            if (mb.go.activeInHierarchy) Wake(new List<MonoBehaviour> { mb });
        }

        // Awake every component, then OnEnable every enabled one; held back while a scene or clone is being built.
        internal static void Wake(List<MonoBehaviour> list)
        {
            if (buildDepth > 0) { deferred.AddRange(list); return; }
            foreach (var mb in list)
                if (!mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) { mb.awoken = true; Messages.Call(mb, "Awake"); }
            foreach (var mb in list)
                if (mb.awoken && !mb.onEnabled && !mb.destroyed && mb.isActiveAndEnabled) { mb.onEnabled = true; Messages.Call(mb, "OnEnable"); }
        }

        internal static void BeginBuild() => buildDepth++;
        internal static void EndBuild()
        {
            if (--buildDepth > 0) return;
            var list = deferred.ToList(); deferred.Clear();
            Wake(list);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.go == null || mb.go.prefab || !mb.awoken) return;
            if (mb.enabled && mb.go.activeInHierarchy) Wake(new List<MonoBehaviour> { mb });
            else Disable(mb);
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnabled) return;
            mb.onEnabled = false;
            Messages.Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject g, bool wasActive)
        {
            if (g.prefab || wasActive == g.activeInHierarchy) return;
            var mbs = g.SelfAndDescendants(true).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            if (g.activeInHierarchy) Wake(mbs.Where(m => m.go.activeInHierarchy).ToList());
            else foreach (var mb in mbs) { Disable(mb); Coroutines.Stop(mb); }
        }

        // ---- destroy ----
        internal static void Destroy(Object o)
        {
            if (!Object.IsNull(o) && !toDestroy.Contains(o)) toDestroy.Add(o);
        }

        /// <summary>
        /// Destroying a Transform here destroys its whole GameObject; Unity refuses to destroy a
        /// Transform and logs an error instead.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject g)
            {
                var all = g.SelfAndDescendants(true).ToList();
                foreach (var x in all) foreach (var mb in x.components.OfType<MonoBehaviour>()) Disable(mb);
                foreach (var x in all) foreach (var mb in x.components.OfType<MonoBehaviour>())
                    if (mb.awoken) Messages.Call(mb, "OnDestroy");
                g.tr.parentTr?.children.Remove(g.tr);
                g.tr.parentTr = null;
                foreach (var x in all)
                {
                    foreach (var c in x.components) { c.destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                    x.destroyed = true;
                    objects.Remove(x);
                }
            }
            else if (o is Transform tr) DestroyNow(tr.go);
            else if (o is Component c)
            {
                // A component that another one requires through RequireComponent is removed all
                // the same here; Unity refuses to remove it and logs an error.
                if (c is MonoBehaviour mb) { Disable(mb); if (mb.awoken) Messages.Call(mb, "OnDestroy"); Forget(mb); }
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            Coroutines.Stop(mb);
            Invokes.Cancel(mb);
        }

        static void FlushDestroys()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList(); toDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        // ---- the frame ----
        static MonoBehaviour[] Running() => behaviours.Where(b => !b.go.prefab).ToArray();

        static void StartPending()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                var mb = behaviours[i];
                if (!mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled && !mb.go.prefab)
                {
                    mb.started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        static void Each(string method)
        {
            foreach (var mb in Running())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Messages.Call(mb, method);
        }

        static float fixedAccum;
        internal static void Frame()
        {
            Input.BeginFrame();
            Time.BeginFrame();
            StartPending();
            fixedAccum += Time.deltaTime;
            while (fixedAccum >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccum -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Time.fixedTime += Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixed = false;
            }
            StartPending();
            Each("Update");
            Coroutines.Resume();
            Invokes.Run();
            Each("LateUpdate");
            FlushDestroys();
            SceneManager.RunPending();
        }

        internal static void Reset()
        {
            foreach (var g in objects.ToList()) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); deferred.Clear(); toDestroy.Clear();
            prefabDepth = buildDepth = 0; fixedAccum = 0;
            Coroutines.Clear(); Invokes.Clear(); Time.Reset(); Input.Reset(); SceneManager.Reset(); Resources.Reset(); Random.InitState(1);
        }
    }
}
