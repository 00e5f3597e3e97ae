// Stand-in for UnityEngine.Rigidbody (Unity engine): holds its body values; forces change the velocity, and each physics
// step moves a body driven by a continuous force (a thrust) by its velocity (no gravity, no collisions).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private float _mass = 1f;
        private static readonly List<Rigidbody> s_moving = new List<Rigidbody>();
        private Vector3 _angularVelocity;

        public float mass
        {
            get { return _mass; }
            set { _mass = value > 1e-7f ? value : 1e-7f; }
        }

        public bool isKinematic { get; set; }

        public float linearDamping { get; set; }

        public Vector3 linearVelocity { get; set; }

        // Force: the velocity change of one physics step; Impulse: at once.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            float scale = mode == ForceMode.Impulse ? 1f / _mass : Time.deltaTime / _mass;
            linearVelocity = linearVelocity + force * scale;
            if (mode == ForceMode.Force && !s_moving.Contains(this))
            {
                s_moving.Add(this);
            }
        }

        public void AddTorque(Vector3 torque)
        {
            if (isKinematic)
            {
                return;
            }
            _angularVelocity = _angularVelocity + torque * (Time.deltaTime / _mass);
        }

        // One physics step: the driven bodies go on by their velocity.
        internal static void Move(float step)
        {
            for (int i = s_moving.Count - 1; i >= 0; i--)
            {
                Rigidbody body = s_moving[i];
                if (body == null)
                {
                    s_moving.RemoveAt(i);
                }
                else if (!body.isKinematic && body.gameObject.activeInHierarchy)
                {
                    body.transform.position = body.transform.position + body.linearVelocity * step;
                }
            }
        }

        // Engine.Reset: the bodies of earlier runs no longer move.
        internal static void ForgetAll()
        {
            s_moving.Clear();
        }
    }
}
