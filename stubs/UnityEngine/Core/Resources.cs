// Stand-in for the engine's Resources folder: text files from EngineHost.ResourcesDir, prefabs from the host's registry,
// a blank placeholder (named after the path) for any other asset type; also TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; private set; } = "";
        /// <summary>
        /// This constructor is internal here, so scripts cannot create a TextAsset from a string as
        /// they can with the engine's public constructor.
        /// </summary>
        internal TextAsset(string text) { this.text = text; }
        TextAsset() { }
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        // One asset per path and kind, made on first load: a text file, a prefab, or a placeholder of the asked type.
        public static Object Load(string path, Type type)
        {
            string file = type.IsAssignableFrom(typeof(TextAsset)) ? TextFile(path) : null;
            Type kind = file != null ? typeof(TextAsset) : type.IsAssignableFrom(typeof(GameObject)) ? typeof(GameObject) : type;
            if (cache.TryGetValue((path, kind), out var hit)) return hit;
            Object found = file != null ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) }
                : kind == typeof(GameObject) ? LoadPrefab(path) : kind.IsAssignableFrom(typeof(TextAsset)) ? null : Placeholder(path, type);
            if (found != null) cache[(path, kind)] = found;
            return found;
        }

        static string TextFile(string path) =>
            new[] { ".json", ".txt", ".bytes", "" }.Select(ext => Path.Combine(EngineHost.ResourcesDir, path + ext)).FirstOrDefault(File.Exists);

        static GameObject LoadPrefab(string path)
        {
            if (!prefabBuilders.TryGetValue(path, out var build)) return null;
            Engine.prefabDepth++;
            try
            {
                var root = new GameObject(Path.GetFileName(path));
                build(root);
                return root;
            }
            finally { Engine.prefabDepth--; }
        }

        static Object Placeholder(string path, Type type)
        {
            if (type.IsAbstract)
                type = type.Assembly.GetTypes().FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            // Asking for a component type gives null here even when a prefab is registered at that
            // path, unlike the engine, which returns that component from the prefab's root.
            if (type == null || typeof(Component).IsAssignableFrom(type)) return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileName(path);
            return o;
        }

        /// <summary>
        /// Nothing is unloaded here and the cache keeps every asset it has loaded, unlike the
        /// engine, which frees assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        internal static void Reset() => cache.Clear();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // No Awake or OnEnable is called on the new instance here, unlike the engine, which
            // calls both when it creates a ScriptableObject.
            var o = (T)Activator.CreateInstance(typeof(T), true);
            SerializedDefaults.Fill(o);
            return o;
        }
    }
}
