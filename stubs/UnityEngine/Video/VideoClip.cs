// Stand-in for UnityEngine.Video.VideoClip (Unity engine): a video asset; there are no frames here.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
    }
}
