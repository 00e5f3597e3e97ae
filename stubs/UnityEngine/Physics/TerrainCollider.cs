// Stand-in for UnityEngine.TerrainCollider (Unity engine): the height field of a TerrainData as a solid ground.
namespace UnityEngine
{
    public class TerrainCollider : Collider
    {
        private const int RefineSteps = 24;

        public TerrainData terrainData { get; set; }

        private float SurfaceHeight(Vector3 local)
        {
            Vector3 size = terrainData.size;
            return terrainData.GetInterpolatedHeight(size.x > 0f ? local.x / size.x : 0f, size.z > 0f ? local.z / size.z : 0f);
        }

        private bool InsideFootprint(Vector3 local)
        {
            Vector3 size = terrainData.size;
            return local.x >= 0f && local.x <= size.x && local.z >= 0f && local.z <= size.z;
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = new Vector3(0f, 1f, 0f);
            if (terrainData == null)
            {
                return false;
            }
            Vector3 size = terrainData.size;
            Vector3 o = origin - transform.position;
            if (InsideFootprint(o) && o.y < SurfaceHeight(o))
            {
                return false;
            }
            float tEnter;
            float tExit;
            Vector3 boxNormal;
            if (!ShapeMath.RayBox(o, dir, new Vector3(0f, -0.001f, 0f), new Vector3(size.x, size.y + 0.001f, size.z), out tEnter, out tExit, out boxNormal))
            {
                return false;
            }
            float start = System.Math.Max(tEnter, 0f);
            float end = System.Math.Min(tExit, maxDistance);
            if (start > end)
            {
                return false;
            }
            int resolution = terrainData.heightmapResolution;
            float cell = System.Math.Min(size.x, size.z) / System.Math.Max(resolution - 1, 1);
            float step = System.Math.Max(cell * 0.5f, 0.01f);
            float previousT = start;
            Vector3 p = o + dir * start;
            float previousGap = p.y - SurfaceHeight(p);
            if (previousGap <= 0f)
            {
                return Finish(o, start, out distance, out normal);
            }
            for (float t = start + step; ; t += step)
            {
                float current = System.Math.Min(t, end);
                p = o + dir * current;
                float gap = p.y - SurfaceHeight(p);
                if (gap <= 0f)
                {
                    // Bisect between the last point above the surface and this one below it.
                    float lo = previousT;
                    float hi = current;
                    for (int i = 0; i < RefineSteps; i++)
                    {
                        float mid = (lo + hi) * 0.5f;
                        Vector3 m = o + dir * mid;
                        if (m.y - SurfaceHeight(m) > 0f)
                        {
                            lo = mid;
                        }
                        else
                        {
                            hi = mid;
                        }
                    }
                    return Finish(o + dir * hi, hi, out distance, out normal);
                }
                previousT = current;
                if (current >= end)
                {
                    return false;
                }
            }
        }

        private bool Finish(Vector3 localPoint, float t, out float distance, out Vector3 normal)
        {
            distance = t;
            normal = SurfaceNormal(localPoint);
            return true;
        }

        private Vector3 SurfaceNormal(Vector3 local)
        {
            Vector3 size = terrainData.size;
            float cell = System.Math.Max(System.Math.Min(size.x, size.z) / System.Math.Max(terrainData.heightmapResolution - 1, 1), 0.01f);
            float dx = SurfaceHeight(local + new Vector3(cell, 0f, 0f)) - SurfaceHeight(local - new Vector3(cell, 0f, 0f));
            float dz = SurfaceHeight(local + new Vector3(0f, 0f, cell)) - SurfaceHeight(local - new Vector3(0f, 0f, cell));
            return ShapeMath.Normalize(new Vector3(-dx, 2f * cell, -dz));
        }

        internal override Vector3 ClosestPointOnShape(Vector3 position)
        {
            if (terrainData == null)
            {
                return position;
            }
            Vector3 size = terrainData.size;
            Vector3 local = position - transform.position;
            Vector3 clamped = new Vector3(ShapeMath.Clamp(local.x, 0f, size.x), local.y, ShapeMath.Clamp(local.z, 0f, size.z));
            float surface = SurfaceHeight(clamped);
            if (InsideFootprint(local) && local.y <= surface)
            {
                return position;
            }
            return transform.position + new Vector3(clamped.x, System.Math.Min(local.y, surface), clamped.z);
        }

        internal override Bounds ComputeBounds()
        {
            if (terrainData == null)
            {
                return base.ComputeBounds();
            }
            Bounds local = terrainData.bounds;
            return new Bounds(local.center + transform.position, local.size);
        }
    }
}
