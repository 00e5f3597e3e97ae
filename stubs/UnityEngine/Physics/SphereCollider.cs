// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere shape around a local center.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        private float _radius = 0.5f;

        public Vector3 center { get; set; }

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        private Vector3 WorldCenter
        {
            get { return ShapeMath.PointToWorld(transform, center); }
        }

        private float WorldRadius
        {
            get { return System.Math.Abs(_radius) * ShapeMath.MaxComponent(ShapeMath.Abs(transform.lossyScale)); }
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            normal = new Vector3(0f, 0f, 0f);
            distance = 0f;
            if (ShapeMath.Length(origin - c) < r)
            {
                return false;
            }
            float t;
            if (!ShapeMath.RaySphere(origin, dir, c, r, out t) || t < 0f || t > maxDistance)
            {
                return false;
            }
            distance = t;
            normal = ShapeMath.Normalize(origin + dir * t - c);
            return true;
        }

        internal override Vector3 ClosestPointOnShape(Vector3 position)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 offset = position - c;
            float length = ShapeMath.Length(offset);
            if (length <= r)
            {
                return position;
            }
            return c + offset * (r / length);
        }

        internal override Bounds ComputeBounds()
        {
            float r = WorldRadius;
            return new Bounds(WorldCenter, new Vector3(r * 2f, r * 2f, r * 2f));
        }
    }
}
