// Stand-in for UnityEngine.MeshCollider (Unity engine): tested as the box that encloses its mesh's vertices.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        private bool TryLocalBox(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(0f, 0f, 0f);
            max = min;
            if (sharedMesh == null || sharedMesh.vertexCount == 0)
            {
                return false;
            }
            Vector3[] vertices = sharedMesh.vertices;
            min = vertices[0];
            max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(System.Math.Min(min.x, v.x), System.Math.Min(min.y, v.y), System.Math.Min(min.z, v.z));
                max = new Vector3(System.Math.Max(max.x, v.x), System.Math.Max(max.y, v.y), System.Math.Max(max.z, v.z));
            }
            return true;
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = new Vector3(0f, 0f, 0f);
            Vector3 min;
            Vector3 max;
            if (!TryLocalBox(out min, out max))
            {
                return false;
            }
            Vector3 localOrigin = ShapeMath.PointToLocal(transform, origin);
            if (ShapeMath.InsideBox(localOrigin, min, max))
            {
                return false;
            }
            float tEnter;
            float tExit;
            Vector3 localNormal;
            // The ray is tested against the vertex box, not the triangles, so it can hit empty
            // space inside that box and reports a box face normal, where Unity tests the mesh's
            // triangles.
            if (!ShapeMath.RayBox(localOrigin, ShapeMath.DirectionToLocal(transform, dir), min, max, out tEnter, out tExit, out localNormal)
                || tEnter < 0f || tEnter > maxDistance)
            {
                return false;
            }
            distance = tEnter;
            normal = ShapeMath.NormalToWorld(transform, localNormal);
            return true;
        }

        internal override Vector3 ClosestPointOnShape(Vector3 position)
        {
            Vector3 min;
            Vector3 max;
            if (!TryLocalBox(out min, out max))
            {
                return transform.position;
            }
            Vector3 local = ShapeMath.PointToLocal(transform, position);
            if (ShapeMath.InsideBox(local, min, max))
            {
                return position;
            }
            return ShapeMath.PointToWorld(transform, ShapeMath.ClampToBox(local, min, max));
        }

        internal override Bounds ComputeBounds()
        {
            Vector3 min;
            Vector3 max;
            if (!TryLocalBox(out min, out max))
            {
                return base.ComputeBounds();
            }
            return ShapeMath.TransformBox(transform, min, max);
        }
    }
}
