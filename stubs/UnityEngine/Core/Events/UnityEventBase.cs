// Stand-in for UnityEngine.Events.UnityEventBase (Unity engine): the persistent calls (set up like the editor does, see StandIn.PersistentCalls) and the runtime listeners of an event.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _persistentCalls = new List<Delegate>();
        [NonSerialized] private readonly List<Delegate> _runtimeCalls = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return _persistentCalls.Count;
        }

        public void RemoveAllListeners()
        {
            _runtimeCalls.Clear();
        }

        internal void AddPersistentCall(Delegate call)
        {
            _persistentCalls.Add(call);
        }

        internal void AddRuntimeCall(Delegate call)
        {
            if (call != null)
            {
                _runtimeCalls.Add(call);
            }
        }

        internal void RemoveRuntimeCall(Delegate call)
        {
            _runtimeCalls.RemoveAll(c => c.Equals(call));
        }

        /// <summary>The calls to make, persistent ones first, as they stand when the event is raised.</summary>
        internal List<Delegate> CallsSnapshot()
        {
            List<Delegate> calls = new List<Delegate>(_persistentCalls.Count + _runtimeCalls.Count);
            foreach (Delegate call in _persistentCalls)
            {
                if (call != null)
                {
                    calls.Add(call);
                }
            }
            calls.AddRange(_runtimeCalls);
            return calls;
        }
    }
}
