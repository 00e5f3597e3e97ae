// Stand-in for UnityEngine.CharacterController (Unity engine): an upright capsule moved by Move, stopped by the colliders it meets.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        /// <summary>
        /// These match Unity's default skinWidth and stepOffset, but unlike Unity they cannot be
        /// set.
        /// </summary>
        private const float SkinWidth = 0.08f;
        private const float StepOffset = 0.3f;

        private float _radius = 0.5f;
        private float _height = 2f;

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

        public bool isGrounded { get; private set; }

        public Vector3 velocity { get; private set; }

        private CapsuleShape Shape
        {
            get { return CapsuleShape.FromLocal(transform, center, _radius, _height, 1); }
        }

        // Moves by motion: the horizontal part stops at the first collider ahead, the vertical part at the ground or ceiling.
        public CollisionFlags Move(Vector3 motion)
        {
            // Unity's Move slides the capsule along the colliders it hits and honours slopeLimit
            // and minMoveDistance; this stub only shortens the motion along each ray it casts, so
            // a move into a wall at an angle stops instead of sliding.
            CollisionFlags flags = CollisionFlags.None;
            if (!IsQueryable)
            {
                return flags;
            }
            Vector3 start = transform.position;
            Vector3 position = start;
            CapsuleShape shape = Shape;
            Vector3 up = new Vector3(0f, 1f, 0f);

            Vector3 horizontal = new Vector3(motion.x, 0f, motion.z);
            float horizontalLength = ShapeMath.Length(horizontal);
            if (horizontalLength > ShapeMath.Epsilon)
            {
                Vector3 dir = horizontal * (1f / horizontalLength);
                float allowed = horizontalLength;
                float stepHeight = System.Math.Min(StepOffset, ShapeMath.Length(shape.b - shape.a));
                Vector3[] origins = { shape.a + up * stepHeight, (shape.a + shape.b) * 0.5f, shape.b };
                foreach (Vector3 origin in origins)
                {
                    RaycastHit hit;
                    if (Cast(origin, dir, horizontalLength + shape.radius + SkinWidth, out hit))
                    {
                        float free = System.Math.Max(hit.distance - shape.radius - SkinWidth, 0f);
                        if (free < allowed)
                        {
                            allowed = free;
                            flags |= CollisionFlags.Sides;
                        }
                    }
                }
                position += dir * allowed;
            }

            Vector3 shift = position - start;
            Vector3 middle = (shape.a + shape.b) * 0.5f + shift;
            float halfExtent = ShapeMath.Length(shape.b - shape.a) * 0.5f + shape.radius;
            float dy = motion.y;
            if (dy <= 0f)
            {
                RaycastHit hit;
                if (Cast(middle, up * -1f, halfExtent - dy + SkinWidth, out hit))
                {
                    // Distance from the foot down to the ground (negative: the ground is above the foot, step up on it).
                    float toGround = hit.distance - halfExtent;
                    if (toGround <= -dy)
                    {
                        dy = -toGround;
                    }
                    flags |= CollisionFlags.Below;
                }
            }
            else
            {
                RaycastHit hit;
                if (Cast(middle, up, halfExtent + dy + SkinWidth, out hit))
                {
                    float free = System.Math.Max(hit.distance - halfExtent - SkinWidth, 0f);
                    if (free < dy)
                    {
                        dy = free;
                        flags |= CollisionFlags.Above;
                    }
                }
            }
            position.y += dy;

            isGrounded = (flags & CollisionFlags.Below) != 0;
            float deltaTime = Time.deltaTime;
            velocity = deltaTime > 0f ? (position - start) * (1f / deltaTime) : new Vector3(0f, 0f, 0f);
            transform.position = position;
            return flags;
        }

        private bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            return Physics.RaycastFirst(origin, dir, maxDistance, Physics.AllLayers, IsOwnOrTrigger, out hit);
        }

        // The controller does not stop on triggers, nor on its own colliders and those of its children.
        private bool IsOwnOrTrigger(Collider other)
        {
            if (other.isTrigger)
            {
                return true;
            }
            for (Transform t = other.transform; t != null; t = t.parent)
            {
                if (t == transform)
                {
                    return true;
                }
            }
            return false;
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
