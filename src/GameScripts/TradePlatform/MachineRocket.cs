/*
 * Makes an object fly away as a launched rocket. Ignite gives it a Rigidbody, starts its effects
 * and enables the component, and FixedUpdate then pushes it upward with a thrust that grows every
 * physics step while spinning it. StopRocketing halts it by dropping the Rigidbody. On the server,
 * an ignited rocket can be despawned after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SpaceCraft
{
    public class MachineRocket : MonoBehaviour
    {
        public List<ParticleSystem> particlesIgnite;
        public List<AudioSource> audioIgnite;

        /// <summary>
        /// Seconds before the server despawns a rocket ignited with _destroy set.
        /// </summary>
        private float destroyAfter = 40f;
        private float thrust;
        private float thrustIncrease = 1.1f;
        private Rigidbody rigidbody;

        private void Awake()
        {
            // Starts disabled so FixedUpdate applies no force until Ignite turns the component on.
            enabled = false;
        }

        public void Ignite(bool _destroy = true)
        {
            rigidbody = gameObject.GetComponent<Rigidbody>() == null
                ? gameObject.AddComponent<Rigidbody>()
                : gameObject.GetComponent<Rigidbody>();

            // Keeps the mass at 25 or more so the thrust figures below act on a heavy body; a
            // heavier existing mass is left unchanged.
            rigidbody.mass = math.max(25, rigidbody.mass);

            thrust = 10f;
            if (particlesIgnite != null)
                foreach (ParticleSystem ps in particlesIgnite)
                    ps.Play();
            if (audioIgnite != null)
                foreach (AudioSource audio in audioIgnite)
                    audio.Play();

            enabled = true;

            if (_destroy) //really hacky, but we can reuse things
            {
                if (NetworkManager.Singleton.IsServer)
                    StartCoroutine(DespawnAfterDelay(destroyAfter));
            }
        }

        IEnumerator DespawnAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            GetComponent<NetworkObject>().Despawn();
            enabled = false;
        }

        void FixedUpdate()
        {
            if (rigidbody != null)
            {
                rigidbody.AddForce(transform.forward * Random.Range(0.0f, 0.05f));
                rigidbody.AddForce(transform.right * Random.Range(0.0f, 0.05f));

                rigidbody.AddTorque(transform.up * thrustIncrease);
                // Thrust rises by 1.1 × 1.1 = 1.21 per physics step, so from the starting 10 it
                // reaches 22.1 after ten steps.
                thrust += thrustIncrease * thrustIncrease;
                rigidbody.AddForce(transform.up * thrust);
            }
        }

        public void StopRocketing()
        {
            if (rigidbody != null)
                rigidbody.linearVelocity = Vector3.zero;
            // Once the Rigidbody is destroyed, Unity's null check on the field reports null, so
            // FixedUpdate stops adding force.
            Destroy(gameObject.GetComponent<Rigidbody>());
            StopAllCoroutines();
        }
    }
}
