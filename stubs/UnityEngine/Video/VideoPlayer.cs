// Stand-in for UnityEngine.Video.VideoPlayer (Unity engine): holds its clip and play state. A clip has no frames here: a
// started video plays for the clip's length in unscaled time (at least to the next frame), then raises loopPointReached.
// Unity's VideoPlayer is a Behaviour; this one is a MonoBehaviour so that the frame loop's coroutines carry it to that end.
using System.Collections;

namespace UnityEngine.Video
{
    public class VideoPlayer : MonoBehaviour
    {
        private Coroutine _playing;

        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }

        public bool isPrepared { get; private set; }

        public bool isPlaying
        {
            get { return _playing != null; }
        }

        public void Prepare()
        {
            isPrepared = clip != null;
        }

        public void Play()
        {
            if (clip == null || _playing != null)
            {
                return;
            }
            isPrepared = true;
            _playing = StartCoroutine(PlayToEnd());
        }

        public void Stop()
        {
            if (_playing != null)
            {
                StopCoroutine(_playing);
                _playing = null;
            }
            isPrepared = false;
        }

        private IEnumerator PlayToEnd()
        {
            yield return null;
            yield return new WaitForSecondsRealtime((float)clip.length);
            _playing = null;
            EventHandler handler = loopPointReached;
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
