// Stand-in for EVP.VehicleController (Edy's Vehicle Physics): holds the driver's inputs and reads the vehicle's speed.
using UnityEngine;

namespace EVP
{
    /// <summary>
    /// The vehicle's controller: the game writes the driver's inputs here and reads the forward speed.
    /// There is no wheel or tyre simulation in this stand-in: the inputs are kept, the speed is measured from the
    /// Rigidbody's velocity along the vehicle's forward axis, and no wheel data is produced.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class VehicleController : MonoBehaviour
    {
        public class WheelData
        {
            public bool grounded;
            public RaycastHit rayHit;
        }

        public float maxSpeedForward = 27f;

        public float steerInput;
        public float throttleInput;
        public float brakeInput;
        public float handbrakeInput;

        private Rigidbody _rigidbody;

        /// <summary>The wheels' contact data; no wheels are simulated here, so the list is empty.</summary>
        public WheelData[] wheelData { get; } = new WheelData[0];

        public Transform cachedTransform
        {
            get { return transform; }
        }

        /// <summary>Signed speed along the vehicle's forward axis, in m/s (negative when reversing).</summary>
        public float speed
        {
            get
            {
                if (_rigidbody == null)
                {
                    _rigidbody = GetComponent<Rigidbody>();
                }
                if (_rigidbody == null)
                {
                    return 0f;
                }
                return Vector3.Dot(_rigidbody.linearVelocity, transform.forward);
            }
        }
    }
}
