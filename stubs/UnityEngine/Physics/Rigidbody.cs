// Stand-in for UnityEngine.Rigidbody (Unity engine): holds its body values; forces change the velocity, nothing is simulated.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private float _mass = 1f;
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
        }

        public void AddTorque(Vector3 torque)
        {
            if (isKinematic)
            {
                return;
            }
            _angularVelocity = _angularVelocity + torque * (Time.deltaTime / _mass);
        }
    }
}
