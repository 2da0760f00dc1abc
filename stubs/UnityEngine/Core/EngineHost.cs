// Not an engine type: the stand-in's host API, through which the host program registers scenes and prefabs and drives frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static string ResourcesDir = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PlayerPrefsFile = Environment.GetEnvironmentVariable("GAME_PREFS") is string p && p != ""
            ? p : Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

        public static readonly string[] LayerNames = LayerMask.names; // the project's layer table (index = layer); built-in names preset

        public static void RegisterScene(string name, Action build)
        {
            int i = SceneManager.registry.FindIndex(r => r.name == name);
            if (i >= 0) SceneManager.registry[i] = (name, build); else SceneManager.registry.Add((name, build));
        }
        public static void RegisterPrefab(string path, Action<GameObject> build) => Resources.prefabBuilders[path] = build;
        public static void LoadFirstScene(string name) => SceneManager.Load(SceneManager.IndexOf(name), LoadSceneMode.Single);
        public static void Frame() => Engine.Frame();
        public static void SetKey(KeyCode key, bool down) => Input.Queue(key, down);
        public static void SetMousePosition(Vector3 pos) => Input.SetMouse(pos);
        public static void SetMouseButton(int button, bool down) => Input.Queue(KeyCode.Mouse0 + button, down);
        public static bool QuitRequested { get; internal set; } // set by Application.Quit; the host stops when it sees it
        public static IEnumerable<GameObject> AllObjects() => Engine.Live().ToList();

        // Drops every object, coroutine, timer and cached asset and restarts the clock; registered scenes and prefabs stay.
        public static void Reset() { Engine.Reset(); PlayerPrefs.Unload(); QuitRequested = false; }
    }
}
