// Stand-in for UnityEngine.BoxCollider (Unity engine): a box shape in the object's local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 _size = new Vector3(1f, 1f, 1f);

        public Vector3 center { get; set; }

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        private Vector3 LocalMin
        {
            get { return center - ShapeMath.Abs(_size) * 0.5f; }
        }

        private Vector3 LocalMax
        {
            get { return center + ShapeMath.Abs(_size) * 0.5f; }
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            // The local frame is an affine image of the world one, so the ray parameter is the world distance.
            Vector3 localOrigin = ShapeMath.PointToLocal(transform, origin);
            Vector3 localDir = ShapeMath.DirectionToLocal(transform, dir);
            distance = 0f;
            normal = new Vector3(0f, 0f, 0f);
            if (ShapeMath.InsideBox(localOrigin, LocalMin, LocalMax))
            {
                return false;
            }
            float tEnter;
            float tExit;
            Vector3 localNormal;
            if (!ShapeMath.RayBox(localOrigin, localDir, LocalMin, LocalMax, out tEnter, out tExit, out localNormal))
            {
                return false;
            }
            if (tEnter < 0f || tEnter > maxDistance)
            {
                return false;
            }
            distance = tEnter;
            normal = ShapeMath.NormalToWorld(transform, localNormal);
            return true;
        }

        internal override Vector3 ClosestPointOnShape(Vector3 position)
        {
            Vector3 local = ShapeMath.PointToLocal(transform, position);
            if (ShapeMath.InsideBox(local, LocalMin, LocalMax))
            {
                return position;
            }
            return ShapeMath.PointToWorld(transform, ShapeMath.ClampToBox(local, LocalMin, LocalMax));
        }

        internal override Bounds ComputeBounds()
        {
            return ShapeMath.TransformBox(transform, LocalMin, LocalMax);
        }
    }
}
