// Stand-in for UnityEngine.AnimationState (Unity engine): the playback values of one clip of a legacy Animation.
namespace UnityEngine
{
    public class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public float speed { get; set; } = 1f;

        public float normalizedTime { get; set; }
    }
}
