// Stand-in for UnityEngine.CapsuleCollider (Unity engine): a capsule shape along one local axis.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        private float _radius = 0.5f;
        private float _height = 2f;
        private int _direction = 1;

        public Vector3 center { get; set; }

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        public float height
        {
            get { return _height; }
            set { _height = value; }
        }

        public int direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        private CapsuleShape Shape
        {
            get { return CapsuleShape.FromLocal(transform, center, _radius, _height, _direction); }
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            return Shape.Raycast(origin, dir, maxDistance, out distance, out normal);
        }

        internal override Vector3 ClosestPointOnShape(Vector3 position)
        {
            return Shape.ClosestPoint(position);
        }

        internal override Bounds ComputeBounds()
        {
            return Shape.Bounds();
        }
    }
}
