// Stand-in for UnityEngine.AudioSource (Unity engine): holds its clip and settings and keeps the play clock; makes no sound.
namespace UnityEngine
{
    /// <summary>
    /// Keeps the play clock as a start time and position measured against Time.time, so playback
    /// follows the game's scaled time, unlike Unity, whose audio runs on its own clock whatever
    /// Time.timeScale is.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;
        private float _startPosition;
        private float _oneShotEndTime = float.NegativeInfinity;
        private float _pitch = 1f;
        private float _volume = 1f;

        public AudioClip clip { get; set; }

        public float volume
        {
            get { return _volume; }
            set { _volume = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public float pitch
        {
            get { return _pitch; }
            set { _pitch = value; }
        }

        public bool loop { get; set; }

        public bool mute { get; set; }

        public float spatialBlend { get; set; }

        // Playback position in the clip, in seconds.
        public float time
        {
            get
            {
                if (!_playing || clip == null)
                {
                    return _startPosition;
                }
                // A negative pitch moves the position forward here, where Unity would play the
                // clip backwards.
                float position = _startPosition + System.Math.Max(Time.time - _startTime, 0f) * System.Math.Abs(_pitch);
                return loop && clip.length > 0f ? position % clip.length : System.Math.Min(position, clip.length);
            }
            set
            {
                _startPosition = value < 0f ? 0f : value;
                _startTime = Time.time;
            }
        }

        // True from Play until Stop, or until a clip that does not loop has reached its end (a clip of no length plays until Stop).
        public bool isPlaying
        {
            get
            {
                if (Time.time < _oneShotEndTime)
                {
                    return true;
                }
                if (!_playing || clip == null)
                {
                    return false;
                }
                if (loop || clip.length <= 0f)
                {
                    return true;
                }
                float position = _startPosition + (Time.time - _startTime) * System.Math.Abs(_pitch);
                return position < clip.length;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            _playing = clip != null;
            _startTime = Time.time + System.Math.Max(delay, 0f);
        }

        public void Stop()
        {
            _playing = false;
            _startPosition = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }
            float end = Time.time + clip.length / System.Math.Max(System.Math.Abs(_pitch), 0.01f);
            _oneShotEndTime = System.Math.Max(_oneShotEndTime, end);
        }
    }
}
