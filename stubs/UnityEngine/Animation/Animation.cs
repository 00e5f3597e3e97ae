// Stand-in for UnityEngine.Animation (Unity engine): legacy clip player holding which clip plays and each clip's values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        private string _playing;

        // The clips come from assets that are not here: a state is made for a name the first time it is asked for.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!_states.TryGetValue(name, out state))
                {
                    state = new AnimationState(name);
                    _states[name] = state;
                }
                return state;
            }
        }

        public bool isPlaying
        {
            get { return _playing != null; }
        }

        public bool Play(string animation)
        {
            if (string.IsNullOrEmpty(animation))
            {
                return false;
            }
            _playing = this[animation].name;
            return true;
        }
    }
}
