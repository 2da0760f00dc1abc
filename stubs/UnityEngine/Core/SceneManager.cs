// Stand-in for the engine's scene management: a scene is a builder the host registered; loads happen at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        internal string path;
        public string name => System.IO.Path.GetFileName(path ?? "");
        public GameObject[] GetRootGameObjects() { int h = handle; return Engine.Live().Where(g => g.sceneOf.handle == h && g.tr.parent == null).ToArray(); }
    }

    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> registry = new List<(string, Action)>();
        static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<(int index, LoadSceneMode mode)> pending = new List<(int, LoadSceneMode)>();
        static Scene active;
        static int nextHandle;

        public static int sceneCount => loaded.Count;
        /// <summary>
        /// Before any load this returns a default Scene with handle 0 and no path, whereas Unity
        /// always has an active scene.
        /// </summary>
        public static Scene GetActiveScene() => active;

        // A scene is named by its registered path ("Locations/Day") or by its last part ("Day").
        internal static int IndexOf(string name)
        {
            int i = registry.FindIndex(r => r.name == name);
            if (i < 0) i = registry.FindIndex(r => System.IO.Path.GetFileName(r.name) == name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        public static void LoadScene(string name, LoadSceneMode mode) => Queue(IndexOf(name), mode);
        public static AsyncOperation LoadSceneAsync(string name) => Queue(IndexOf(name), LoadSceneMode.Single);

        static AsyncOperation Queue(int index, LoadSceneMode mode)
        {
            if (index < 0) return null;
            pending.Add((index, mode));
            return new AsyncOperation();
        }

        public static bool UnloadScene(string name)
        {
            int i = loaded.FindIndex(s => s.path == name || s.name == name);
            if (i < 0) return false;
            foreach (var g in loaded[i].GetRootGameObjects()) Engine.DestroyNow(g);
            loaded.RemoveAt(i);
            return true;
        }

        // Runs a registered builder now: Awake/OnEnable of what it creates come after it returns.
        internal static void Load(int index, LoadSceneMode mode)
        {
            if (index < 0) return;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in Engine.Live().Where(g => g.tr.parent == null).ToList()) Engine.DestroyNow(g);
                loaded.Clear();
            }
            var scene = new Scene { handle = ++nextHandle, path = registry[index].name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) active = scene;
            var before = Engine.sceneForNew;
            Engine.sceneForNew = scene;
            Engine.BeginBuild();
            try { registry[index].build(); }
            finally { Engine.sceneForNew = mode == LoadSceneMode.Single ? scene : before; Engine.EndBuild(); }
        }

        internal static void RunPending()
        {
            var list = pending.ToList(); pending.Clear();
            foreach (var p in list) Load(p.index, p.mode);
        }

        internal static void Reset() { pending.Clear(); loaded.Clear(); active = default; Engine.sceneForNew = default; }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Has no members in this stub, unlike Unity's AsyncOperation, which reports progress and
    /// isDone and has allowSceneActivation.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }
}
