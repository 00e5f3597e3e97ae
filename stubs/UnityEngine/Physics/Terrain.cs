// Stand-in for UnityEngine.Terrain (Unity engine): places a TerrainData height field at its transform's position.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        private static readonly List<Terrain> s_terrains = new List<Terrain>();

        public Terrain()
        {
            s_terrains.Add(this);
        }

        // The most recently created terrain that is still live, enabled and active in a loaded scene.
        public static Terrain activeTerrain
        {
            get
            {
                for (int i = s_terrains.Count - 1; i >= 0; i--)
                {
                    Terrain terrain = s_terrains[i];
                    if (terrain == null)
                    {
                        s_terrains.RemoveAt(i);
                        continue;
                    }
                    if (terrain.isActiveAndEnabled && terrain.gameObject.scene.IsValid())
                    {
                        return terrain;
                    }
                }
                return null;
            }
        }

        // Engine.Reset: the terrains of earlier runs are no longer met.
        internal static void ForgetAll()
        {
            s_terrains.Clear();
        }

        public TerrainData terrainData { get; set; }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.TwoSided;

        public float heightmapPixelError { get; set; } = 5f;

        public bool drawTreesAndFoliage { get; set; } = true;

        public bool drawInstanced { get; set; }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        // World height of the terrain surface under the position, relative to the terrain's own y.
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null)
            {
                return 0f;
            }
            Vector3 local = worldPosition - transform.position;
            Vector3 size = terrainData.size;
            float nx = size.x > 0f ? local.x / size.x : 0f;
            float nz = size.z > 0f ? local.z / size.z : 0f;
            return terrainData.GetInterpolatedHeight(nx, nz);
        }
    }
}
