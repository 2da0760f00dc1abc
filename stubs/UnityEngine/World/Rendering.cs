// Stand-in for the engine's rendering parts: renderers, materials, textures, lights and settings keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // A new renderer holds one blank material, as the editor's default.
        Material[] mats = { new Material { name = "Default-Material" } };

        public bool enabled { get; set; } = true;

        // Reading material(s) gives this renderer its own copies, as the engine does.
        public Material material { get => Own(0); set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
            set => mats = (Material[])value.Clone();
        }

        Material Own(int i)
        {
            if (i >= mats.Length || mats[i] == null) return null;
            if (mats[i].owner != this) { mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" }; mats[i].owner = this; }
            return mats[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh shared;
        // Reading mesh gives this filter its own copy of the mesh it was given (a new empty one if none).
        public Mesh mesh
        {
            get
            {
                if (shared == null) shared = new Mesh { owner = this };
                else if (shared.owner != this) { shared = shared.Copy(); shared.owner = this; }
                return shared;
            }
            set => shared = value;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        Color startColor = Color.white, endColor = Color.white;

        public void SetVertexCount(int count) => Array.Resize(ref points, Math.Max(0, count));
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < points.Length && i < positions.Length; i++) points[i] = positions[i]; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly HashSet<string> keywords = new HashSet<string>();
        internal object owner;

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<int, Color>(source.colors); floats = new Dictionary<int, float>(source.floats);
            keywords = new HashSet<string>(source.keywords); renderQueue = source.renderQueue;
        }

        public int renderQueue { get; set; } = (int)RenderQueue.Geometry;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color c) => colors[Shader.PropertyToID(name)] = c;
        public void SetColor(int id, Color c) => colors[id] = c;
        public Color GetColor(string name) => colors.TryGetValue(Shader.PropertyToID(name), out var c) ? c : Color.white;
        public void SetFloat(string name, float v) => floats[Shader.PropertyToID(name)] = v;
        public void SetInt(string name, int v) => SetFloat(name, v);
        public void EnableKeyword(string k) => keywords.Add(k);
        public void DisableKeyword(string k) => keywords.Remove(k);
    }

    public class Texture : Object { }
    public class RenderTexture : Texture { }
    public class Cubemap : Texture { }
    public class Sprite : Object { }

    public class Font : Object
    {
        public Material material { get; set; } = new Material();
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; }
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
    }

    public class Light : Behaviour { }

    public class ReflectionProbe : Behaviour
    {
        int renders;
        /// <summary>
        /// Unity's RenderProbe renders the probe and returns an ID for that render; this stub
        /// renders nothing and returns a running count of its calls, 1 for the first.
        /// </summary>
        public int RenderProbe() => ++renders;
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Cubemap customReflection { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static AmbientMode ambientMode { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
    }

    public static class QualitySettings
    {
        /// <summary>
        /// The level starts fixed at 3 here, whereas Unity starts at the level chosen in the
        /// project's quality settings.
        /// </summary>
        static int level = 3;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }

    // Editor-only line drawing: nothing is shown.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    // The immediate-mode GUI: labels are not shown, and no control is ever held.
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }

    public static class GUIUtility
    {
        public static int hotControl { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }
}
