// Stand-in for UnityEngine.Physics (Unity engine): ray, line and overlap queries against the live colliders, and trigger events.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        private const int ProjectionSteps = 16;
        private const float TouchDistance = 1e-3f;

        private static Dictionary<long, Collider[]> s_triggerPairs = new Dictionary<long, Collider[]>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_messageMethods = new Dictionary<(Type, string), MethodInfo>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastFirst(ray.origin, ray.direction, maxDistance, layerMask, null, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // Hits are sorted nearest first here, and RaycastNonAlloc takes the same sorted list;
            // Unity returns them in no set order.
            return CastAll(ray.origin, ray.direction, maxDistance, layerMask, null).ToArray();
        }

        // Fills results with the hits, nearest first, as many as fit; returns how many were written.
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = CastAll(ray.origin, ray.direction, maxDistance, layerMask, null);
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            Vector3 delta = end - start;
            return RaycastFirst(start, delta, ShapeMath.Length(delta), layerMask, null, out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return OverlapSphereList(position, radius, layerMask).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers)
        {
            List<Collider> found = OverlapSphereList(position, radius, layerMask);
            int count = Math.Min(found.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = found[i];
            }
            return count;
        }

        // orientation left default means no rotation.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers)
        {
            Quaternion rotation = ShapeMath.Normalized(orientation);
            Vector3 extents = ShapeMath.Abs(halfExtents);
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Collider.Live())
            {
                if (!Accepts(c, layerMask, null))
                {
                    continue;
                }
                // A point of the collider inside the box, or a point of the box inside the collider.
                Vector3 nearCenter = ShapeMath.InverseRotate(rotation, c.ClosestPointOnShape(center) - center);
                Vector3 toCollider = ShapeMath.InverseRotate(rotation, c.ComputeBounds().center - center);
                Vector3 boxPoint = center + ShapeMath.Rotate(rotation, ShapeMath.ClampToBox(toCollider, extents * -1f, extents));
                if (ShapeMath.Length(ShapeMath.ClampToBox(nearCenter, extents * -1f, extents) - nearCenter) < 1e-4f || c.Contains(boxPoint))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        // Collider positions are read from the transforms at each query, so there is nothing to push.
        public static void SyncTransforms()
        {
        }

        // Engine.Reset: the colliders, terrains, moving bodies and trigger overlaps of earlier runs are forgotten.
        internal static void ForgetAll()
        {
            Collider.ForgetAll();
            Terrain.ForgetAll();
            Rigidbody.ForgetAll();
            s_triggerPairs = new Dictionary<long, Collider[]>();
        }

        // One physics step: sends OnTriggerEnter / OnTriggerStay / OnTriggerExit for the trigger overlaps that began, go on or ended.
        // Like Unity, a pair counts only when one side has a Rigidbody or is a CharacterController.
        public static void Simulate(float step)
        {
            // Only bodies pushed with ForceMode.Force move here, by their velocity; Unity's step
            // also moves bodies given a velocity or an impulse, applies gravity and resolves
            // collisions.
            Rigidbody.Move(step);
            List<Collider> live = Collider.Live();
            List<Collider> active = new List<Collider>(live.Count);
            List<Bounds> bounds = new List<Bounds>(live.Count);
            foreach (Collider c in live)
            {
                if (c.IsQueryable)
                {
                    active.Add(c);
                    bounds.Add(c.ComputeBounds());
                }
            }
            Dictionary<long, Collider[]> current = new Dictionary<long, Collider[]>();
            for (int i = 0; i < active.Count; i++)
            {
                Collider trigger = active[i];
                // Pairs with no trigger are skipped, so this stub never sends OnCollisionEnter,
                // OnCollisionStay or OnCollisionExit, which Unity sends for contacts between solid
                // colliders.
                if (!trigger.isTrigger)
                {
                    continue;
                }
                for (int j = 0; j < active.Count; j++)
                {
                    Collider other = active[j];
                    if (i == j || (other.isTrigger && j < i) || !CanTouch(trigger, other))
                    {
                        continue;
                    }
                    if (BoundsOverlap(bounds[i], bounds[j]) && ShapesOverlap(trigger, other))
                    {
                        current[PairKey(trigger, other)] = new[] { trigger, other };
                    }
                }
            }
            Dictionary<long, Collider[]> previous = s_triggerPairs;
            s_triggerPairs = current;
            foreach (KeyValuePair<long, Collider[]> pair in previous)
            {
                if (!current.ContainsKey(pair.Key))
                {
                    SendPair(pair.Value, "OnTriggerExit");
                }
            }
            foreach (KeyValuePair<long, Collider[]> pair in current)
            {
                SendPair(pair.Value, previous.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            }
        }

        internal static bool RaycastFirst(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Func<Collider, bool> skip, out RaycastHit hitInfo)
        {
            hitInfo = default;
            Vector3 dir = ShapeMath.Normalize(direction);
            if (ShapeMath.Length(dir) < 0.5f)
            {
                return false;
            }
            bool found = false;
            foreach (Collider c in Collider.Live())
            {
                float distance;
                Vector3 normal;
                if (Accepts(c, layerMask, skip) && c.RaycastShape(origin, dir, maxDistance, out distance, out normal)
                    && (!found || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit(c, origin + dir * distance, normal, distance);
                    found = true;
                }
            }
            return found;
        }

        private static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Func<Collider, bool> skip)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = ShapeMath.Normalize(direction);
            if (ShapeMath.Length(dir) < 0.5f)
            {
                return hits;
            }
            foreach (Collider c in Collider.Live())
            {
                float distance;
                Vector3 normal;
                if (Accepts(c, layerMask, skip) && c.RaycastShape(origin, dir, maxDistance, out distance, out normal))
                {
                    hits.Add(new RaycastHit(c, origin + dir * distance, normal, distance));
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static List<Collider> OverlapSphereList(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Collider.Live())
            {
                if (Accepts(c, layerMask, null) && ShapeMath.Length(c.ClosestPointOnShape(position) - position) <= radius)
                {
                    found.Add(c);
                }
            }
            return found;
        }

        private static bool Accepts(Collider c, int layerMask, Func<Collider, bool> skip)
        {
            return c.IsQueryable && (layerMask & (1 << c.gameObject.layer)) != 0 && (skip == null || !skip(c));
        }

        private static bool CanTouch(Collider a, Collider b)
        {
            if (a.gameObject == b.gameObject)
            {
                return false;
            }
            Rigidbody bodyA = a.attachedRigidbody;
            Rigidbody bodyB = b.attachedRigidbody;
            if (bodyA != null && bodyA == bodyB)
            {
                return false;
            }
            return bodyA != null || bodyB != null || a is CharacterController || b is CharacterController;
        }

        private static bool BoundsOverlap(Bounds a, Bounds b)
        {
            Vector3 gap = ShapeMath.Abs(a.center - b.center) - (a.size + b.size) * 0.5f;
            return gap.x <= TouchDistance && gap.y <= TouchDistance && gap.z <= TouchDistance;
        }

        // Alternating projection between the two shapes: it closes in on a shared point when they overlap.
        private static bool ShapesOverlap(Collider a, Collider b)
        {
            Vector3 point = b.ComputeBounds().center;
            for (int i = 0; i < ProjectionSteps; i++)
            {
                Vector3 onA = a.ClosestPointOnShape(point);
                Vector3 onB = b.ClosestPointOnShape(onA);
                if (ShapeMath.Length(onB - onA) <= TouchDistance)
                {
                    return true;
                }
                point = onB;
            }
            return false;
        }

        private static long PairKey(Collider a, Collider b)
        {
            int idA = a.GetInstanceID();
            int idB = b.GetInstanceID();
            if (idA > idB)
            {
                int swap = idA;
                idA = idB;
                idB = swap;
            }
            return ((long)idA << 32) | (uint)idB;
        }

        private static void SendPair(Collider[] pair, string message)
        {
            SendTo(pair[0], pair[1], message);
            SendTo(pair[1], pair[0], message);
        }

        // The message goes to the collider's GameObject and, when elsewhere, to its Rigidbody's; disabled scripts get it too.
        // A pair ends also when one collider is destroyed, disabled or deactivated: the sides still active hear the exit
        // (with the destroyed collider, which reads as null); inactive or destroyed ones hear nothing.
        private static void SendTo(Collider self, Collider other, string message)
        {
            if (self == null || ReferenceEquals(other, null) || !self.gameObject.activeInHierarchy)
            {
                return;
            }
            SendToObject(self.gameObject, other, message);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                SendToObject(body.gameObject, other, message);
            }
        }

        private static void SendToObject(GameObject target, Collider other, string message)
        {
            if (target == null)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                if (behaviour == null)
                {
                    continue;
                }
                MethodInfo method = FindMessage(behaviour.GetType(), message);
                if (method == null)
                {
                    continue;
                }
                try
                {
                    method.Invoke(behaviour, new object[] { other });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            MethodInfo found;
            if (s_messageMethods.TryGetValue((type, message), out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.Name == message && parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(typeof(Collider)))
                    {
                        found = method;
                        break;
                    }
                }
            }
            s_messageMethods[(type, message)] = found;
            return found;
        }
    }
}
