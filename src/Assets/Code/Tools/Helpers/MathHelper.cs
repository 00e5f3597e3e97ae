using UnityEngine;

namespace SpaceCraft
{
    public static class MathHelper
    {
        // Clamps an Euler angle (any range, e.g. 0..360 from localEulerAngles) between min and max given in -180..180.
        public static float ClampAngle(float angle, float min, float max)
        {
            angle %= 360f;
            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle < -180f)
            {
                angle += 360f;
            }
            return Mathf.Clamp(angle, min, max);
        }
    }
}
