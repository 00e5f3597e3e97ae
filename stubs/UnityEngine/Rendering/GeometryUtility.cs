// Stand-in for UnityEngine.GeometryUtility (Unity engine): a camera's view frustum as planes, and boxes tested against them.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; the normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Plane[] planes = new Plane[6];
            CalculateFrustumPlanes(camera, planes);
            return planes;
        }

        public static void CalculateFrustumPlanes(Camera camera, Plane[] planes)
        {
            // Only the first six slots are written, and a shorter array fails with
            // IndexOutOfRangeException; Unity throws an ArgumentException for any length but six.
            Transform t = camera.transform;
            Quaternion rotation = t.rotation;
            Vector3 origin = t.position;
            Vector3 forward = ShapeMath.Rotate(rotation, new Vector3(0f, 0f, 1f));
            float halfHeight = camera.orthographic ? camera.orthographicSize : (float)System.Math.Tan(camera.fieldOfView * 0.5f * System.Math.PI / 180.0);
            float halfWidth = halfHeight * camera.aspect;
            if (camera.orthographic)
            {
                Vector3 right = ShapeMath.Rotate(rotation, new Vector3(1f, 0f, 0f));
                Vector3 up = ShapeMath.Rotate(rotation, new Vector3(0f, 1f, 0f));
                planes[0] = new Plane(right, origin - right * halfWidth);
                planes[1] = new Plane(right * -1f, origin + right * halfWidth);
                planes[2] = new Plane(up, origin - up * halfHeight);
                planes[3] = new Plane(up * -1f, origin + up * halfHeight);
            }
            else
            {
                planes[0] = new Plane(Inward(rotation, new Vector3(1f, 0f, halfWidth)), origin);
                planes[1] = new Plane(Inward(rotation, new Vector3(-1f, 0f, halfWidth)), origin);
                planes[2] = new Plane(Inward(rotation, new Vector3(0f, 1f, halfHeight)), origin);
                planes[3] = new Plane(Inward(rotation, new Vector3(0f, -1f, halfHeight)), origin);
            }
            planes[4] = new Plane(forward, origin + forward * camera.nearClipPlane);
            planes[5] = new Plane(forward * -1f, origin + forward * camera.farClipPlane);
        }

        private static Vector3 Inward(Quaternion rotation, Vector3 localNormal)
        {
            return ShapeMath.Normalize(ShapeMath.Rotate(rotation, localNormal));
        }

        // True when the box is inside or crosses the planes: for each plane, its corner furthest along the normal is in front.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                Vector3 corner = new Vector3(
                    center.x + (n.x >= 0f ? extents.x : -extents.x),
                    center.y + (n.y >= 0f ? extents.y : -extents.y),
                    center.z + (n.z >= 0f ? extents.z : -extents.z));
                if (plane.GetDistanceToPoint(corner) < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
