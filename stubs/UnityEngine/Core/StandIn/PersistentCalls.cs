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

        // A call with its argument set in the editor (a persistent call's static parameter).
        public static void Add<T0>(UnityEvent unityEvent, UnityAction<T0> call, T0 argument)
        {
            Add(unityEvent, new ArgumentCall<T0>(call ?? throw new ArgumentNullException(nameof(call)), argument).Invoke);
        }

        /// <summary>A call and its argument; Instantiate binds the call to the clone as it binds the other calls.</summary>
        internal interface IArgumentCall
        {
            Delegate Call { get; }

            Delegate With(Delegate call);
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

            public Delegate With(Delegate call)
            {
                return new UnityAction(new ArgumentCall<T0>((UnityAction<T0>)call, _argument).Invoke);
            }

            public void Invoke()
            {
                _call(_argument);
            }
        }
    }
}
