// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of layers and the project's layer names.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private const int FirstUserLayer = 8;
        private const int LayerCount = 32;

        // Unity's built-in layers; the project's own layer names take the free user slots (8..31) as they are first asked for.
        private static readonly string[] s_names = CreateBuiltInNames();
        private static readonly Dictionary<string, int> s_layers = CreateLookup();

        private int _mask;

        public int value
        {
            get { return _mask; }
            set { _mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask._mask = intVal;
            return mask;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null)
            {
                return mask;
            }
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_names)
            {
                int layer;
                if (s_layers.TryGetValue(layerName, out layer))
                {
                    return layer;
                }
                // Unity returns -1 for a name not defined in the project's layer settings; this
                // stub instead gives an unknown name the first free slot from 8 up, so names
                // resolve until the user slots run out.
                for (int i = FirstUserLayer; i < LayerCount; i++)
                {
                    if (s_names[i] == null)
                    {
                        s_names[i] = layerName;
                        s_layers[layerName] = i;
                        return i;
                    }
                }
                return -1;
            }
        }

        private static string[] CreateBuiltInNames()
        {
            string[] names = new string[LayerCount];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        private static Dictionary<string, int> CreateLookup()
        {
            Dictionary<string, int> lookup = new Dictionary<string, int>();
            for (int i = 0; i < s_names.Length; i++)
            {
                if (s_names[i] != null)
                {
                    lookup[s_names[i]] = i;
                }
            }
            return lookup;
        }
    }
}
