// Stand-in for UnityEngine.Animator (Unity engine): holds its parameters and the state each layer was put in; animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // A state without a clip lasts one second, as an empty state does in Unity.
        private const float DefaultStateLength = 1f;

        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private readonly HashSet<string> _triggers = new HashSet<string>();
        private readonly Dictionary<int, int> _layerStates = new Dictionary<int, int>();
        private readonly Dictionary<int, float> _layerStartTimes = new Dictionary<int, float>();

        public float speed { get; set; } = 1f;

        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            _ints[name] = value;
        }

        // The trigger stays set until a transition would use it; there is no state machine here to do so.
        public void SetTrigger(string name)
        {
            _triggers.Add(name);
        }

        // Puts the layer in the state, normalizedTime of the way through.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            _layerStates[layer] = StringToHash(stateName);
            _layerStartTimes[layer] = Time.time - normalizedTime * DefaultStateLength / (speed != 0f ? speed : 1f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int state;
            _layerStates.TryGetValue(layerIndex, out state);
            float start;
            if (!_layerStartTimes.TryGetValue(layerIndex, out start))
            {
                start = 0f;
            }
            float normalizedTime = (Time.time - start) * speed / DefaultStateLength;
            return new AnimatorStateInfo(state, DefaultStateLength, normalizedTime);
        }

        // A stable 32-bit FNV-1a hash of the name.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? string.Empty)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }
    }
}
