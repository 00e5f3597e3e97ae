/*
 * A GameEvent variant that turns the object's local rotation from startRotation to endRotation as
 * eventState goes from 0 to 1.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class GameEventRotate : GameEvent
    {
        public Quaternion startRotation;
        public Quaternion endRotation;
        public float shakeForce;

        public override void UpdateEvent()
        {
            if (eventState > 0 && eventState < 1)
            {
                // Quaternion.Lerp clamps t, so the pose stays between the two rotations.
                transform.localRotation = Quaternion.Lerp(startRotation, endRotation, eventState);
                OnEventUpdating();
            }
            else if (eventState == 1 || eventState == 0)
            {
                // At exactly 0 or 1, as set by Start or by an already-triggered story event, the
                // rotation snaps to that end without starting effects.
                transform.localRotation = Quaternion.Lerp(startRotation, endRotation, eventState);
            }
        }

        private void CopyTransformToStartPosition()
        {
            startRotation = transform.rotation;
        }

        private void CopyTransformToEndPosition()
        {
            endRotation = transform.rotation;
        }
    }
}
