/*
 * Snaps the object's position down to multiples of gridSize every LateUpdate, leaving y free when
 * noYAxis is set; a gridSize of 0 disables snapping.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ConstraintOnGrid : BuildConstraint
    {
#pragma warning disable 0108
        Vector3 positionSticked;
        public float gridSize;
        [Tooltip("Exclude Y axis, if we want to stick on a surface, but have a grid nontheless")]
        public bool noYAxis;

        void Start()
        {
            isConstraintRespected = true;
            base.Start();
        }
        void LateUpdate()
        {
            if (gridSize != 0)
            {
                if (noYAxis == false)
                {
                    positionSticked.y = Mathf.Floor(transform.position.y / gridSize) * gridSize;
                }
                else
                {
                    positionSticked.y = transform.position.y;
                }
                // Mathf.Floor rounds toward negative infinity: with gridSize 2, an x of 5.3 gives
                // floor(2.65) × 2 = 4 and an x of -0.5 gives -2.
                positionSticked.x = Mathf.Floor(transform.position.x / gridSize) * gridSize;
                positionSticked.z = Mathf.Floor(transform.position.z / gridSize) * gridSize;

                transform.position = positionSticked;
            }
        }
    }
}
