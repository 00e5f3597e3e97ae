// Stand-in for UnityEngine.Rendering.VolumeParameter (Unity URP core): the untyped base of a volume parameter.
namespace UnityEngine.Rendering
{
    public abstract class VolumeParameter
    {
        public bool overrideState { get; set; }
    }
}
