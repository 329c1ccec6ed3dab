// Stand-in for UnityEngine.LayerMask (Unity engine): built-in layers, then the project's layers from 8 up as first named.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly List<string> s_listNames = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int index = s_listNames.IndexOf(layerName);
            if (index < 0 && s_listNames.Count < 32)
            {
                index = s_listNames.Count;
                s_listNames.Add(layerName);
            }
            return index;
        }
    }
}
