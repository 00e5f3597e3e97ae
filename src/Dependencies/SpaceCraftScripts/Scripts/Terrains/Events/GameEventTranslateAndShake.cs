/*
 * A GameEvent variant that moves the object in world space from startPosition to endPosition while
 * jittering it, then settles on the end point.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class GameEventTranslateAndShake : GameEvent
    {
        public Vector3 startPosition;
        public Vector3 endPosition;
        public float shakeForce;
        
        public override void UpdateEvent()
        {
            if (eventState > 0 && eventState < 1)
            {
                transform.position = Vector3.Lerp(startPosition, endPosition, eventState);
                // One random offset between -shakeForce and shakeForce is added to all three axes,
                // so the jitter runs along the diagonal. Example: with shakeForce 0.2, an offset
                // of 0.13 moves x, y and z by 0.13 each. Because the position is recomputed from
                // the lerp first, offsets do not build up between frames.
                float shakeX = UnityEngine.Random.Range(0f, 1f) > 0.5f ? UnityEngine.Random.Range(0f, shakeForce) : UnityEngine.Random.Range(0f, shakeForce) * -1;
                transform.position = new Vector3(transform.position.x + shakeX, transform.position.y + shakeX, transform.position.z + shakeX);
                OnEventUpdating();
            }
            else if (eventState == 1 || eventState == 0)
            {
                // At exactly 0 or 1 the object sits on an end point, with no jitter and no
                // effects.
                transform.position = Vector3.Lerp(startPosition, endPosition, eventState);
            }
        }

        private void CopyTransformToStartPosition()
        {
            startPosition = transform.position;
        }
        
        private void CopyTransformToEndPosition()
        {
            endPosition = transform.position;
        }
    }
}
