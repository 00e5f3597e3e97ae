// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine): the state a layer of an Animator is in and how far along it is.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly int _nameHash;
        private readonly float _length;
        private readonly float _normalizedTime;

        internal AnimatorStateInfo(int nameHash, float length, float normalizedTime)
        {
            _nameHash = nameHash;
            _length = length;
            _normalizedTime = normalizedTime;
        }

        public int shortNameHash
        {
            get { return _nameHash; }
        }

        // Seconds of one loop of the state.
        public float length
        {
            get { return _length; }
        }

        // Loops played so far: 0 at the start, 1 at the end of the first loop.
        public float normalizedTime
        {
            get { return _normalizedTime; }
        }
    }
}
