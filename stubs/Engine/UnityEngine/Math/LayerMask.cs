// Stand-in for Unity's UnityEngine.LayerMask (32-bit layer mask, built-in layer names).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        /// <summary>
        /// Only the built-in layer names are known. A layer name set up in the project's settings,
        /// which Unity resolves, gives -1 from NameToLayer here.
        /// </summary>
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }

        int m_Mask;

        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (names[i] != null && names[i] == layerName) return i;
            return -1;
        }
    }
}
