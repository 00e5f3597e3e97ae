// Stand-in for UnityEngine.Rendering.ClampedFloatParameter (Unity URP core): a float volume parameter kept within min..max.
namespace UnityEngine.Rendering
{
    public class ClampedFloatParameter : FloatParameter
    {
        public float min;
        public float max;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false)
            : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
            this.value = value;
        }

        public override float value
        {
            get { return base.value; }
            set { base.value = value < min ? min : (value > max ? max : value); }
        }
    }
}
