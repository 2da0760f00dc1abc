// Stand-in for the engine's layer names: the engine's built-in names; the host adds the project's (EngineHost.LayerNames).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        internal static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }


        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }
}
