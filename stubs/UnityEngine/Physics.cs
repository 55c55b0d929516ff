// Stand-in for Unity's physics queries and layers: no physics runs, so rays hit nothing; layer names get numbers.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Ray ray, float maxDistance) => false;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default(RaycastHit2D);
    }

    public struct LayerMask
    {
        static readonly List<string> s_layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        // Built-in layers as Unity numbers them; a project layer gets the next free number (8..31) on first use.
        public static int NameToLayer(string layerName)
        {
            int i = s_layers.IndexOf(layerName);
            if (i >= 0 || string.IsNullOrEmpty(layerName)) return string.IsNullOrEmpty(layerName) ? -1 : i;
            if (s_layers.Count >= 32) return -1;
            s_layers.Add(layerName);
            return s_layers.Count - 1;
        }
    }
}
