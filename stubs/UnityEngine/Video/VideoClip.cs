// Stand-in for UnityEngine.Video.VideoClip (Unity engine): a video asset; there are no frames here, only its length in
// seconds (read-only in Unity, set here by the host as the asset holds it).
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; set; }
    }
}
