// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the game's scripts; coroutines and delayed Invoke, run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] private readonly List<Coroutine> _coroutines = new List<Coroutine>();
        [NonSerialized] private readonly List<(string method, float time)> _invokes = new List<(string method, float time)>();

        // The frame loop's record of this script (StandIn.Lifecycle); never copied by Instantiate.
        [NonSerialized] internal bool _inLoop;
        [NonSerialized] internal long _loopSequence;
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _enableSent;
        [NonSerialized] internal bool _started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartRoutine(routine);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(GetType(), methodName, 1);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] arguments = method.GetParameters().Length == 1 ? new[] { value } : Array.Empty<object>();
            return StartRoutine((IEnumerator)method.Invoke(this, arguments));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
            {
                return;
            }
            routine.Stop();
            _coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (ReferenceEquals(coroutine.Routine, routine))
                {
                    StopCoroutine(coroutine);
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in _coroutines)
            {
                coroutine.Stop();
            }
            _coroutines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            _invokes.Add((methodName, Time.time + time));
        }

        public void CancelInvoke()
        {
            _invokes.Clear();
        }

        public void CancelInvoke(string methodName)
        {
            _invokes.RemoveAll(i => i.method == methodName);
        }

        internal bool HasScheduledWork => _coroutines.Count > 0 || _invokes.Count > 0;

        internal void StepCoroutines(bool endOfFrame)
        {
            if (_coroutines.Count == 0)
            {
                return;
            }
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (_destroyed)
                {
                    return;
                }
                if (!coroutine.IsFinished && coroutine.IsReady(endOfFrame))
                {
                    coroutine.Advance();
                }
            }
            _coroutines.RemoveAll(c => c.IsFinished);
        }

        internal void RunDueInvokes()
        {
            if (_invokes.Count == 0)
            {
                return;
            }
            float now = Time.time;
            List<(string method, float time)> due = _invokes.FindAll(i => i.time <= now);
            if (due.Count == 0)
            {
                return;
            }
            _invokes.RemoveAll(i => i.time <= now);
            due.Sort((a, b) => a.time.CompareTo(b.time));
            foreach ((string method, float time) invoke in due)
            {
                if (_destroyed)
                {
                    return;
                }
                MethodInfo method = FindMethod(GetType(), invoke.method, 0);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + invoke.method + " couldn't be called.");
                    continue;
                }
                try
                {
                    method.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        private Coroutine StartRoutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(routine);
            _coroutines.Add(coroutine);
            coroutine.Advance();
            if (coroutine.IsFinished)
            {
                _coroutines.Remove(coroutine);
            }
            return coroutine;
        }

        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length == parameterCount)
                    {
                        return method;
                    }
                }
            }
            return null;
        }
    }
}
