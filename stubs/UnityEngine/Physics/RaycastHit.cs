// Stand-in for UnityEngine.RaycastHit (Unity engine): what a physics query hit, where, and how far.
namespace UnityEngine
{
    public struct RaycastHit
    {
        private Collider _collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            _collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider
        {
            get { return _collider; }
        }

        public Transform transform
        {
            // Unity gives an attached Rigidbody's transform instead; this stub gives the
            // collider's.
            get { return _collider != null ? _collider.transform : null; }
        }
    }
}
