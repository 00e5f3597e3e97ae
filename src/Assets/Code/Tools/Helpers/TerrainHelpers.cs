/*
 * Scans every loaded terrain once and returns the first whose XZ footprint holds the position.
 * Otherwise it returns the terrain whose centre is nearest, or Terrain.activeTerrain when no
 * terrain is found.
 */
using UnityEngine;

namespace SpaceCraft
{
    public static class TerrainHelpers
    {
        // The loaded terrain under the position (on the XZ plane), or the one whose centre is the closest.
        public static Terrain GetClosestCurrentTerrain(Vector3 position)
        {
            Terrain closest = Terrain.activeTerrain;
            float closestDistance = float.MaxValue;
            foreach (Terrain terrain in Object.FindObjectsByType<Terrain>(FindObjectsSortMode.None))
            {
                Vector3 origin = terrain.GetPosition();
                Vector3 size = terrain.terrainData.size;
                // Bounds are inclusive and Y is ignored, so a point on a shared edge goes to
                // whichever terrain is enumerated first.
                if (position.x >= origin.x && position.x <= origin.x + size.x && position.z >= origin.z && position.z <= origin.z + size.z)
                {
                    return terrain;
                }

                float dx = position.x - (origin.x + size.x * 0.5f);
                float dz = position.z - (origin.z + size.z * 0.5f);
                // Squared distance keeps the ordering without a square root. For example, origin
                // (0,0) and size 100 give centre (50,50), and position (130,20) gives 80² + 30² =
                // 7300.
                float distance = dx * dx + dz * dz;
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closest = terrain;
                }
            }
            return closest;
        }
    }
}
