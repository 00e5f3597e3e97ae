// Host API of the stand-in engine (no Unity counterpart): wires an event's persistent calls, as the Unity editor does in a scene or prefab.
using System;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Persistent calls count in <c>GetPersistentEventCount</c>, survive <c>RemoveAllListeners</c>, run before runtime
    /// listeners, and are copied by Instantiate (a call on an object of the copied hierarchy goes to its clone).
    /// </summary>
    public static class PersistentCalls
    {
        public static void Add(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentCall(call ?? throw new ArgumentNullException(nameof(call)));
        }

        public static void Add<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
        {
            unityEvent.AddPersistentCall(call ?? throw new ArgumentNullException(nameof(call)));
        }

        // A call that takes no argument, as the editor can set on an event with one (the event's value is not passed on).
        public static void Add<T0>(UnityEvent<T0> unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentCall(call ?? throw new ArgumentNullException(nameof(call)));
        }

        // A call with its argument set in the editor (a persistent call's static parameter; on any event, whose value is
        // not passed on).
        public static void Add<T0>(UnityEventBase unityEvent, UnityAction<T0> call, T0 argument)
        {
            unityEvent.AddPersistentCall(new UnityAction(new ArgumentCall<T0>(call ?? throw new ArgumentNullException(nameof(call)), argument).Invoke));
        }

        /// <summary>A call and its argument; Instantiate binds the call (and an object argument) to the clone as it binds the other calls.</summary>
        internal interface IArgumentCall
        {
            Delegate Call { get; }

            Delegate With(Delegate call, System.Collections.Generic.Dictionary<object, object> clones);
        }

        private sealed class ArgumentCall<T0> : IArgumentCall
        {
            private readonly UnityAction<T0> _call;
            private readonly T0 _argument;

            public ArgumentCall(UnityAction<T0> call, T0 argument)
            {
                _call = call;
                _argument = argument;
            }

            public Delegate Call => _call;

            // An argument of the copied hierarchy becomes its clone, as Unity points an object argument at the clone.
            public Delegate With(Delegate call, System.Collections.Generic.Dictionary<object, object> clones)
            {
                T0 argument = _argument is Object && clones.TryGetValue(_argument, out object clone) ? (T0)clone : _argument;
                return new UnityAction(new ArgumentCall<T0>((UnityAction<T0>)call, argument).Invoke);
            }

            public void Invoke()
            {
                _call(_argument);
            }
        }
    }
}
