// Stand-in for UnityEngine.Rendering.Universal.ColorAdjustments (Unity URP): the colour-adjustment post effect's parameters.
namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);

        public ClampedFloatParameter hueShift = new ClampedFloatParameter(0f, -180f, 180f);
    }
}
