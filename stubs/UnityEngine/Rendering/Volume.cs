// Stand-in for UnityEngine.Rendering.Volume (Unity URP core): a post-processing volume holding its profile.
namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
    }
}
