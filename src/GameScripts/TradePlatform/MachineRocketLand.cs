/*
 * Flies a rocket down onto a fixed landing point and reports the landing to its trade platform.
 * StartLanding captures the target position and starts the effects. Update then moves and turns
 * the rocket toward that point each frame, slowing within 25 units. Once the rocket is within 0.1
 * units, it snaps to the target's transform and calls RocketHasLanded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineRocketLand : MonoBehaviour
    {
        public List<ParticleSystem> particlesIgnite;
        public List<AudioSource> audioIgnite;
        public GameObject targetObject;
        private Vector3 target;
        public float speed;
        private float distanceToDecelerate = 25f;

        private MachineTradePlatform machineTradePlatform;

        public void StartLanding(MachineTradePlatform _machineTradePlatform)
        {
            enabled = true;

            foreach (ParticleSystem ps in particlesIgnite)
                ps.Play();
            foreach (AudioSource audio in audioIgnite)
                audio.Play();

            // The target position is read once here, so later moves of targetObject are picked up
            // only by SetToTarget.
            target = targetObject.transform.position;

            machineTradePlatform = _machineTradePlatform;
        }

        void Update()
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            float distanceFromTarget = Vector3.Distance(transform.position, target);
            // t is clamped to 0..1: it is 1 at 25 units or farther, 0.5 at 12.5 units, and falls
            // to 0 at the target, so the movement below slows as the rocket nears it.
            float t = Mathf.InverseLerp(0, distanceToDecelerate, distanceFromTarget);

            float currentRotateSpeed = Mathf.Lerp(0.0005f, 0.000005f, t);
            Vector3 newDirection =
                Vector3.RotateTowards(transform.forward, target, currentRotateSpeed, 0.0f);
            transform.rotation = Quaternion.LookRotation(newDirection);

            // Adds a yaw of up to half a degree per frame about world up, fading to nothing as t
            // reaches 0.
            transform.rotation = Quaternion.AngleAxis(t * 0.5f, Vector3.up) *
                                 transform.rotation;

            transform.position = Vector3.MoveTowards(transform.position, target,
                speed * t * Time.deltaTime);

            if (distanceFromTarget < 0.1f)
            {
                SetToTarget();
                machineTradePlatform.RocketHasLanded();
                foreach (ParticleSystem ps in particlesIgnite)
                    ps.Stop();
                foreach (AudioSource audio in audioIgnite)
                    audio.Stop();
            }
        }

        public void SetToTarget()
        {
            // Disabling the component stops Update, so the landing is reported to the platform
            // once.
            enabled = false;
            transform.position = targetObject.transform.position;
            transform.rotation = targetObject.transform.rotation;
        }
    }
}
