// Stand-in for EVP.VehicleController (Edy's Vehicle Physics): drives the vehicle by the driver's inputs and reads its speed.
using UnityEngine;

namespace EVP
{
    /// <summary>
    /// The vehicle's controller: the game writes the driver's inputs here and reads the forward speed.
    /// There are no wheels or tyres in this stand-in: each physics step the throttle pushes the Rigidbody along the
    /// vehicle's forward axis (forward up to maxSpeedForward, backward up to maxSpeedReverse), the brakes and the rolling
    /// resistance slow it, and the steering turns it about its up axis as a car of that wheelbase turns at that speed.
    /// Nothing moves while the controller is off or the body kinematic.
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
        public float maxSpeedReverse = 12f;
        public float maxDriveForce = 2000f;
        public float maxBrakeForce = 3000f;
        public float rollingResistance = 1.5f;
        public float maxSteerAngle = 35f;
        public float wheelbase = 2.5f;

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
                Rigidbody body = GetBody();
                return body != null ? Vector3.Dot(body.linearVelocity, transform.forward) : 0f;
            }
        }

        private void FixedUpdate()
        {
            Rigidbody body = GetBody();
            if (body == null || body.isKinematic)
            {
                return;
            }
            float step = Time.deltaTime;
            float current = speed;
            float target = Mathf.Clamp(current + throttleInput * maxDriveForce / body.mass * step, -maxSpeedReverse, maxSpeedForward);
            float braking = Mathf.Clamp01(Mathf.Max(brakeInput, handbrakeInput)) * maxBrakeForce / body.mass;
            if (throttleInput == 0f)
            {
                braking += rollingResistance;
            }
            target = Mathf.MoveTowards(target, 0f, braking * step);
            float steerAngle = Mathf.Clamp(steerInput, -1f, 1f) * maxSteerAngle * Mathf.Deg2Rad;
            float turn = target * (float)System.Math.Tan(steerAngle) / wheelbase * Mathf.Rad2Deg * step;
            transform.rotation = Quaternion.AngleAxis(turn, transform.up) * transform.rotation;
            // The force that brings the body to the target velocity in this step.
            body.AddForce((transform.forward * target - body.linearVelocity) * (body.mass / step));
        }

        private Rigidbody GetBody()
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }
            return _rigidbody;
        }
    }
}
