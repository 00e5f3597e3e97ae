/*
 * Bobs an object up and down around a reference height. Unless notOnWater is set, it also moves
 * that reference onto the water surface below at regular intervals. Update moves the object at
 * speed units per second and reverses once it passes amplitude above or below the reference,
 * giving a triangle wave. Each surface update also writes the new reference position back to the
 * associated world object.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineFloater : MonoBehaviour
    {
        public float amplitude;
        public float speed;
        public float updateWaterSurfaceInterval;
        public bool notOnWater = false;
        private bool goUp;

        private Vector3 referencePosition;
        private WorldObjectAssociated worldObjectAsso;

        /// <summary>
        /// Start is called before the first frame update
        /// </summary>
        void Start()
        {
            // Build previews inside a ConstructibleGhost do not bob. Disabling stops Update, but
            // the rest of Start still runs.
            if(GetComponentInParent<ConstructibleGhost>() != null)
            {
                this.enabled = false;
            }
            // The starting position is the first reference, used until the first surface update.
            referencePosition = this.transform.position;
            if (!notOnWater)
            {
                StartCoroutine(UpdateOnWaterSurface(updateWaterSurfaceInterval));
            }
            // Looks on this object first and then on its parents; the world object may still be
            // absent, which the surface update checks.
            worldObjectAsso = GetComponent<WorldObjectAssociated>();
            if (worldObjectAsso == null)
            {
                worldObjectAsso = GetComponentInParent<WorldObjectAssociated>();
            }
        }

        /// <summary>
        /// Update is called once per frame
        /// </summary>
        void Update()
        {
            if (goUp)
            {
                this.transform.Translate(Vector3.up * Time.deltaTime * speed, Space.World);
            }
            else
            {
                this.transform.Translate(Vector3.up * -1f * Time.deltaTime * speed, Space.World);
            }

            var position = this.transform.position;
            // The check runs after the move, so the object can pass amplitude by up to one frame's
            // step; at speed 0.5 and 60 fps that is about 0.008. goUp starts false, so the first
            // motion is downward.
            var posY = position.y - referencePosition.y;
            if (posY > amplitude)
            {
                goUp = false;
            }
            else if (posY < (amplitude * -1f))
            {
                goUp = true;
            }
        }

        /// <summary>
        /// Waits timeRepeat seconds before each sample, so the first snap to the surface comes one
        /// interval after Start, not at once.
        /// </summary>
        IEnumerator UpdateOnWaterSurface(float timeRepeat)
        {
            while (true)
            {
                yield return new WaitForSeconds(timeRepeat);
                SetReferencePositionOnSurface();
            }
        }

        /// <summary>
        /// MachineFloater, cast from 5m above base y, raycast 105m down along global y onto the water layer
        /// </summary>
        private void SetReferencePositionOnSurface()
        {
            var position = this.transform.position;
            // Starting 5 m above the object with a 105 m reach finds water anywhere from 5 m above
            // to 100 m below it.
            var start = new Vector3(position.x, position.y + 5f, position.z);
            var dir = -Vector3.up;
            if (Physics.Raycast(new Ray(start, dir), out RaycastHit hit, 105f, LayerMask.GetMask(GameConfig.layerWaterName)))
            {
                // The reference sits 0.25 below the water hit point.
                referencePosition = hit.point + Vector3.up * -0.25f;
                if (worldObjectAsso != null && worldObjectAsso.GetWorldObject() != null)
                {
                    // Saves the floating position with an identity rotation to the world object.
                    worldObjectAsso.GetWorldObject().SetPositionAndRotation(referencePosition, Quaternion.identity);
                }
            }
        }
    }
}
