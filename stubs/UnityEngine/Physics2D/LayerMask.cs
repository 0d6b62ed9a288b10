// Stand-in for UnityEngine.LayerMask: layer names and masks, with its own layer-name table (the project settings).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Built-in layers; any other name gets the next free index from 8 on, on first use.
        static readonly Dictionary<string, int> byName = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };
        static int nextFree = 8;

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int layer;
            if (byName.TryGetValue(layerName, out layer)) return layer;
            if (nextFree > 31) return -1;
            byName[layerName] = nextFree;
            return nextFree++;
        }
    }
}
