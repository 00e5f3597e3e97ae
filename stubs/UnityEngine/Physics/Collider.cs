// Stand-in for UnityEngine.Collider (Unity engine): a shape that the physics queries and triggers test against.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private static readonly List<Collider> s_live = new List<Collider>();

        private bool _enabled = true;

        public Collider()
        {
            s_live.Add(this);
        }

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        public Bounds bounds
        {
            // This box is computed even when the collider is disabled or its GameObject inactive,
            // whereas Unity then gives an empty box.
            get { return ComputeBounds(); }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            return ClosestPointOnShape(position);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 dir = ShapeMath.Normalize(ray.direction);
            float distance;
            Vector3 normal;
            if (!IsQueryable || !RaycastShape(ray.origin, dir, maxDistance, out distance, out normal))
            {
                return false;
            }
            hitInfo = new RaycastHit(this, ray.origin + dir * distance, normal, distance);
            return true;
        }

        // The colliders of live objects: destroyed ones are dropped from the registry as they are met.
        internal static List<Collider> Live()
        {
            List<Collider> result = new List<Collider>(s_live.Count);
            for (int i = s_live.Count - 1; i >= 0; i--)
            {
                Collider c = s_live[i];
                if (c == null)
                {
                    s_live.RemoveAt(i);
                    continue;
                }
                result.Add(c);
            }
            result.Reverse();
            return result;
        }

        // Engine.Reset: the colliders of earlier runs (their prefabs too) are no longer met.
        internal static void ForgetAll()
        {
            s_live.Clear();
        }

        // Live, enabled, on an active GameObject of a loaded scene (prefabs are outside every scene).
        internal bool IsQueryable
        {
            get { return this != null && _enabled && gameObject != null && gameObject.activeInHierarchy && gameObject.scene.IsValid(); }
        }

        internal bool Contains(Vector3 point)
        {
            Vector3 closest = ClosestPointOnShape(point);
            return ShapeMath.Length(closest - point) < 1e-4f;
        }

        // Distance along dir (unit length) to the first entry into the shape within maxDistance; no hit when origin is inside.
        internal virtual bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = new Vector3(0f, 0f, 0f);
            return false;
        }

        // The point of the shape nearest to position (position itself when inside).
        internal virtual Vector3 ClosestPointOnShape(Vector3 position)
        {
            return position;
        }

        internal virtual Bounds ComputeBounds()
        {
            return new Bounds(transform.position, new Vector3(0f, 0f, 0f));
        }
    }
}
