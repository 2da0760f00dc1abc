// Stand-in for the engine's standard-asset image effects: camera components that keep their settings and draw nothing.
namespace UnityStandardAssets.ImageEffects
{
    public class SunShafts : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Color sunColor = UnityEngine.Color.white;
    }

    public class BloomOptimized : UnityEngine.MonoBehaviour { }

    public class EdgeDetection : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Color edgesOnlyBgColor = UnityEngine.Color.white;
    }
}

// The scripts import these two namespaces but use nothing from them; a marker type lets the imports resolve.
namespace UnityStandardAssets.Utility { internal static class NamespaceMarker { } }
namespace UnityStandardAssets.Effects { internal static class NamespaceMarker { } }
