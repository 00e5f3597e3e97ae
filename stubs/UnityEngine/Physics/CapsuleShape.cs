// Stand-in helper for Unity's physics engine (PhysX): the world-space capsule shared by CapsuleCollider and CharacterController.
namespace UnityEngine
{
    internal struct CapsuleShape
    {
        internal Vector3 a;
        internal Vector3 b;
        internal float radius;

        // direction: 0 = X, 1 = Y, 2 = Z axis of the transform.
        internal static CapsuleShape FromLocal(Transform t, Vector3 center, float radius, float height, int direction)
        {
            Vector3 scale = ShapeMath.Abs(t.lossyScale);
            Vector3 localAxis = direction == 0 ? new Vector3(1f, 0f, 0f) : (direction == 2 ? new Vector3(0f, 0f, 1f) : new Vector3(0f, 1f, 0f));
            float axisScale = ShapeMath.Component(scale, direction);
            float radiusScale = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (i != direction)
                {
                    radiusScale = System.Math.Max(radiusScale, ShapeMath.Component(scale, i));
                }
            }
            CapsuleShape shape;
            shape.radius = System.Math.Abs(radius) * radiusScale;
            float halfSegment = System.Math.Max(System.Math.Abs(height) * 0.5f * axisScale - shape.radius, 0f);
            Vector3 worldCenter = ShapeMath.PointToWorld(t, center);
            Vector3 worldAxis = ShapeMath.Normalize(ShapeMath.Rotate(t.rotation, localAxis));
            shape.a = worldCenter - worldAxis * halfSegment;
            shape.b = worldCenter + worldAxis * halfSegment;
            return shape;
        }

        internal bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = new Vector3(0f, 0f, 0f);
            if (ShapeMath.Length(ShapeMath.ClosestPointOnSegment(a, b, origin) - origin) < radius)
            {
                return false;
            }
            float t;
            if (!ShapeMath.RayCapsule(origin, dir, a, b, radius, out t, out normal) || t < 0f || t > maxDistance)
            {
                return false;
            }
            distance = t;
            return true;
        }

        internal Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 onAxis = ShapeMath.ClosestPointOnSegment(a, b, position);
            Vector3 offset = position - onAxis;
            float length = ShapeMath.Length(offset);
            if (length <= radius)
            {
                return position;
            }
            return onAxis + offset * (radius / length);
        }

        internal Bounds Bounds()
        {
            Vector3 r = new Vector3(radius, radius, radius);
            Vector3 min = new Vector3(System.Math.Min(a.x, b.x), System.Math.Min(a.y, b.y), System.Math.Min(a.z, b.z)) - r;
            Vector3 max = new Vector3(System.Math.Max(a.x, b.x), System.Math.Max(a.y, b.y), System.Math.Max(a.z, b.z)) + r;
            return ShapeMath.MinMax(min, max);
        }
    }
}
