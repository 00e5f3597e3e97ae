// Stand-in for UnityEngine.Rendering.VolumeParameter<T> (Unity URP core): a value and whether the volume overrides it.
namespace UnityEngine.Rendering
{
    public class VolumeParameter<T> : VolumeParameter
    {
        private T _value;

        public VolumeParameter(T value, bool overrideState)
        {
            _value = value;
            this.overrideState = overrideState;
        }

        public virtual T value
        {
            get { return _value; }
            set { _value = value; }
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }
}
