// Stand-in helper for Unity's physics engine (PhysX): vector and shape math shared by the collider stand-ins.
namespace UnityEngine
{
    internal static class ShapeMath
    {
        internal const float Epsilon = 1e-6f;

        internal static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        internal static float Length(Vector3 v)
        {
            return (float)System.Math.Sqrt(Dot(v, v));
        }

        internal static Vector3 Normalize(Vector3 v)
        {
            float length = Length(v);
            return length > Epsilon ? new Vector3(v.x / length, v.y / length, v.z / length) : new Vector3(0f, 0f, 0f);
        }

        internal static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        internal static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(SafeDiv(a.x, b.x), SafeDiv(a.y, b.y), SafeDiv(a.z, b.z));
        }

        private static float SafeDiv(float a, float b)
        {
            return System.Math.Abs(b) > Epsilon ? a / b : 0f;
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(System.Math.Abs(v.x), System.Math.Abs(v.y), System.Math.Abs(v.z));
        }

        internal static float MaxComponent(Vector3 v)
        {
            return System.Math.Max(v.x, System.Math.Max(v.y, v.z));
        }

        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Cross(u, v) * 2f;
            return v + t * q.w + Cross(u, t);
        }

        internal static Vector3 InverseRotate(Quaternion q, Vector3 v)
        {
            return Rotate(new Quaternion(-q.x, -q.y, -q.z, q.w), v);
        }

        internal static Quaternion Normalized(Quaternion q)
        {
            float n = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (n < Epsilon)
            {
                return new Quaternion(0f, 0f, 0f, 1f);
            }
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        internal static Vector3 PointToLocal(Transform t, Vector3 worldPoint)
        {
            return Div(InverseRotate(t.rotation, worldPoint - t.position), t.lossyScale);
        }

        internal static Vector3 DirectionToLocal(Transform t, Vector3 worldDirection)
        {
            return Div(InverseRotate(t.rotation, worldDirection), t.lossyScale);
        }

        internal static Vector3 PointToWorld(Transform t, Vector3 localPoint)
        {
            return t.position + Rotate(t.rotation, Mul(localPoint, t.lossyScale));
        }

        internal static Vector3 NormalToWorld(Transform t, Vector3 localNormal)
        {
            return Normalize(Rotate(t.rotation, Div(localNormal, t.lossyScale)));
        }

        internal static Vector3 ClosestPointOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float lengthSq = Dot(ab, ab);
            if (lengthSq < Epsilon)
            {
                return a;
            }
            float f = Dot(p - a, ab) / lengthSq;
            f = f < 0f ? 0f : (f > 1f ? 1f : f);
            return a + ab * f;
        }

        internal static Vector3 ClampToBox(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Clamp(p.x, min.x, max.x), Clamp(p.y, min.y, max.y), Clamp(p.z, min.z, max.z));
        }

        internal static float Clamp(float v, float min, float max)
        {
            return v < min ? min : (v > max ? max : v);
        }

        internal static bool InsideBox(Vector3 p, Vector3 min, Vector3 max)
        {
            return p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
        }

        // Slab test of a ray against an axis-aligned box; gives the entry distance and the face normal.
        internal static bool RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float tEnter, out float tExit, out Vector3 normal)
        {
            tEnter = float.NegativeInfinity;
            tExit = float.PositiveInfinity;
            normal = new Vector3(0f, 0f, 0f);
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Component(origin, axis);
                float d = Component(dir, axis);
                float lo = Component(min, axis);
                float hi = Component(max, axis);
                if (System.Math.Abs(d) < Epsilon)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    sign = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    normal = Axis(axis, sign);
                }
                if (t2 < tExit)
                {
                    tExit = t2;
                }
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            return tExit >= 0f;
        }

        internal static bool RaySphere(Vector3 origin, Vector3 dir, Vector3 center, float radius, out float t)
        {
            Vector3 m = origin - center;
            float a = Dot(dir, dir);
            float b = Dot(m, dir);
            float c = Dot(m, m) - radius * radius;
            t = 0f;
            if (a < Epsilon)
            {
                return false;
            }
            float discriminant = b * b - a * c;
            if (discriminant < 0f)
            {
                return false;
            }
            t = (-b - (float)System.Math.Sqrt(discriminant)) / a;
            return true;
        }

        // Ray against a capsule (segment a-b swept by radius), from outside; the normal points out of the capsule.
        internal static bool RayCapsule(Vector3 origin, Vector3 dir, Vector3 a, Vector3 b, float radius, out float t, out Vector3 normal)
        {
            t = float.PositiveInfinity;
            normal = new Vector3(0f, 0f, 0f);
            Vector3 axis = b - a;
            float axisLengthSq = Dot(axis, axis);
            bool found = false;
            if (axisLengthSq > Epsilon)
            {
                // Infinite cylinder, kept where the hit projects inside the segment.
                Vector3 axisDir = axis * (1f / (float)System.Math.Sqrt(axisLengthSq));
                Vector3 m = origin - a;
                Vector3 dPerp = dir - axisDir * Dot(dir, axisDir);
                Vector3 mPerp = m - axisDir * Dot(m, axisDir);
                float qa = Dot(dPerp, dPerp);
                float qb = Dot(mPerp, dPerp);
                float qc = Dot(mPerp, mPerp) - radius * radius;
                if (qa > Epsilon)
                {
                    float discriminant = qb * qb - qa * qc;
                    if (discriminant >= 0f)
                    {
                        float tc = (-qb - (float)System.Math.Sqrt(discriminant)) / qa;
                        Vector3 p = origin + dir * tc;
                        float along = Dot(p - a, axisDir);
                        if (along >= 0f && along * along <= axisLengthSq)
                        {
                            t = tc;
                            normal = Normalize(p - (a + axisDir * along));
                            found = true;
                        }
                    }
                }
            }
            float ts;
            if (RaySphere(origin, dir, a, radius, out ts) && ts < t)
            {
                t = ts;
                normal = Normalize(origin + dir * ts - a);
                found = true;
            }
            if (RaySphere(origin, dir, b, radius, out ts) && ts < t)
            {
                t = ts;
                normal = Normalize(origin + dir * ts - b);
                found = true;
            }
            return found;
        }

        internal static float Component(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
        }

        private static Vector3 Axis(int axis, float sign)
        {
            return axis == 0 ? new Vector3(sign, 0f, 0f) : (axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign));
        }

        // World bounds of a local box (min, max) under a transform: the eight corners, enclosed.
        internal static Bounds TransformBox(Transform t, Vector3 min, Vector3 max)
        {
            Vector3 wMin = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 wMax = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                Vector3 w = PointToWorld(t, corner);
                wMin = new Vector3(System.Math.Min(wMin.x, w.x), System.Math.Min(wMin.y, w.y), System.Math.Min(wMin.z, w.z));
                wMax = new Vector3(System.Math.Max(wMax.x, w.x), System.Math.Max(wMax.y, w.y), System.Math.Max(wMax.z, w.z));
            }
            return MinMax(wMin, wMax);
        }

        internal static Bounds MinMax(Vector3 min, Vector3 max)
        {
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
