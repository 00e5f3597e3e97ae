/*
 * Blends a set of environment settings in and out as the local player moves through a box volume.
 * The serialized box marks the outer edge; Start adds a smaller trigger box scaled by
 * blendDistance. While the player is inside, the trigger callbacks compute a 0–1 factor that is 1
 * inside the small box and falls toward 0 toward the outer edge. That factor goes into a
 * per-volume clone of the settings sent to the EnvironmentUpdater, and it scales an optional
 * linked light that the day/night value dims further. Leaving, disabling or destroying the volume
 * sends a factor of 0 and turns the light off.
 */
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(BoxCollider))]
    public class EnvironmentVolume : MonoBehaviour
    {
        [Range(0.0f, 1.0f)]
        public float blendDistance;
        public Light linkedLight;

        /// <summary>
        /// The asset itself is not written to; the clone made in Start carries this volume's
        /// lerpValue and an id unique to this component.
        /// </summary>
        public EnvironmentVolumeVariables environmentVolumeVariables;
        public EnvironmentVolumeVariables liveEnvironmentVolumeVariables;

        public bool constantlyUpdate;

        private BoxCollider bigCollider;
        private BoxCollider smallCollider;
        /// <summary>
        /// The player collider, the manager lookups and both previous factors are static, so all
        /// volumes share them.
        /// </summary>
        private static Collider playerCollider;
        private static EnvironmentUpdater environmentUpdater;
        private static float previousLerpFactor;
        private Vector3 previousPlayerPosition;
        private static float previousDayNightLerpFactor;
        private float originalLightIntensity;

        private float interpFactor;
        private float smallestAxisOfGameObject;

        private static EnvironmentDayNightCycle environmentDayNightCycle;

        private void Start()
        {
            // Destroy is deferred, so the rest of Start still runs this frame for a volume under a
            // ghost.
            if (GetComponentInParent<ConstructibleGhost>())
            {
                Destroy(gameObject);
            }

            SetCollider();

            if (playerCollider == null)
            {
                // The player collider may not exist yet, so it is fetched in a callback once the
                // local player has started. Until then, no collider matches it in the trigger
                // callbacks.
                Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
                {
                    playerCollider =
                        Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject.GetComponent<Collider>();
                });
            }

            if(environmentUpdater == null)
            {
                environmentUpdater = Managers.GetManager<EnvironmentUpdater>();
            }
            
            if(environmentDayNightCycle == null)
            {
                environmentDayNightCycle = Managers.GetManager<EnvironmentDayNightCycle>();
            }

            smallCollider = gameObject.AddComponent<BoxCollider>();
            smallCollider.center = bigCollider.center;
            // For example, a size of 10 with blendDistance 0.5 gives an inner box of 5 around the
            // same center.
            smallCollider.size = new Vector3(bigCollider.size.x * blendDistance, 
                bigCollider.size.y * blendDistance, 
                bigCollider.size.z * blendDistance);
            smallCollider.isTrigger = true;
            
            previousLerpFactor = 0;

            // Smallest local scale axis, used as the blend length when the factor is computed.
            smallestAxisOfGameObject = Mathf.Min(gameObject.transform.localScale.x, gameObject.transform.localScale.y);
            smallestAxisOfGameObject = Mathf.Min(smallestAxisOfGameObject, gameObject.transform.localScale.z);

            if (linkedLight != null)
            {
                originalLightIntensity = linkedLight.intensity;
                // The light starts off and only gains intensity from the computed factor.
                linkedLight.intensity = 0;
            }

            liveEnvironmentVolumeVariables = Instantiate(environmentVolumeVariables);
            liveEnvironmentVolumeVariables.id = "Volume-" + GetInstanceID().ToString();

            // constantlyUpdate only applies in the editor; in builds it is switched off, so values
            // are recomputed only when the player moves.
            if(!Application.isEditor)
            {
                constantlyUpdate = false;
            }
        }

        private void SetCollider()
        {
            if (bigCollider == null)
            {
                bigCollider = GetComponent<BoxCollider>();
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other == playerCollider)
            {
                // Resetting the shared factor means the first value computed in a newly entered
                // volume is compared against 0 rather than against another volume's last value.
                previousLerpFactor = 0;
                CalculateLerpRelativeToPositionInCollider(other);
            }
        }

        private void OnTriggerStay(Collider other)
        {
            if (other == playerCollider)
            {
                CalculateLerpRelativeToPositionInCollider(other);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other == playerCollider)
            {
                DisableVolume();
            }
        }

        private void DisableVolume()
        {
            if (liveEnvironmentVolumeVariables != null)
            {
                liveEnvironmentVolumeVariables.lerpValue = 0;
                environmentUpdater.SetVolumeData(liveEnvironmentVolumeVariables);
            }

            previousLerpFactor = 0;

            if (linkedLight != null)
            {
                linkedLight.intensity = 0;
            }
        }

        private void CalculateLerpRelativeToPositionInCollider(Collider other)
        {
            if (!enabled)
            {
                return;
            }

            if(smallCollider == null)
            {
                return;
            }
            if(playerCollider == null)
            {
                return;
            }

            Vector3 playerPosition = playerCollider.gameObject.transform.position;

            // This early return also holds back day/night changes to the light until the player
            // moves again.
            if(playerPosition == previousPlayerPosition && !constantlyUpdate)
            {
                return;
            }

            previousPlayerPosition = playerPosition;

            interpFactor = 1;

            // With blendDistance 1 the inner box matches the outer one, and the factor is 1
            // anywhere inside.
            if (blendDistance < 1.0f)
            {
                Vector3 closestBlendPointFromPlayer = smallCollider.ClosestPoint(playerPosition);

                if (closestBlendPointFromPlayer == playerPosition)
                {
                    interpFactor = 1;
                }
                else
                {
                    // Example: smallest scale 20 and blendDistance 0.5 give distanceMax 10.
                    // Standing 3 units outside the inner box gives 6 and a factor of 0.4, and 5 or
                    // more units out gives 0.
                    float distanceFromBlendPoint = Vector3.Distance(closestBlendPointFromPlayer, playerPosition) * 2;

                    float distanceMax = Mathf.Abs(((smallestAxisOfGameObject * blendDistance) - smallestAxisOfGameObject));

                    interpFactor = Mathf.InverseLerp(distanceMax, 0, distanceFromBlendPoint);
                }
            }

            if(environmentVolumeVariables != null)
            {
                if(interpFactor != previousLerpFactor || constantlyUpdate)
                {
                    if (constantlyUpdate)
                    {
                        // In this mode the asset is cloned again on each change, so edits made to
                        // it in the editor show up immediately.
                        liveEnvironmentVolumeVariables = Instantiate(environmentVolumeVariables);
                        liveEnvironmentVolumeVariables.id = "Volume-" + GetInstanceID().ToString();
                    }
                    liveEnvironmentVolumeVariables.lerpValue = interpFactor;
                    environmentUpdater.SetVolumeData(liveEnvironmentVolumeVariables);
                }
            }

            if(linkedLight != null && environmentDayNightCycle != null)
            {
                // The day/night value is divided by 100 and then dims the light toward 0. An
                // original intensity of 4 with factor 0.5 gives 2, and a day/night value of 50
                // halves that to 1.
                float envDayNightLerpValue = environmentDayNightCycle.GetDayNightLerpValue() / 100;

                if (interpFactor != previousLerpFactor || constantlyUpdate || previousDayNightLerpFactor != envDayNightLerpValue)
                {
                    linkedLight.intensity = Mathf.Lerp(0, originalLightIntensity, interpFactor);
                    linkedLight.intensity = Mathf.Lerp(linkedLight.intensity, 0f, envDayNightLerpValue);
                    
                    previousDayNightLerpFactor = envDayNightLerpValue;
                }
            }

            previousLerpFactor = interpFactor;
        }

        private void OnDestroy()
        {
            // The clone belongs to this component and is destroyed with it, and the volume is then
            // reset to a factor of 0.
            Destroy(liveEnvironmentVolumeVariables);
            DisableVolume();
        }

        private void OnDisable()
        {
            DisableVolume();
        }
    }
}
