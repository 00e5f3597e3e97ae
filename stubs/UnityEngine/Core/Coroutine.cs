// Stand-in for UnityEngine.Coroutine (Unity engine): a running routine, resumed by the frame loop when what it waits for is over.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private readonly IEnumerator _routine;
        private object _waitingOn;
        private float _resumeAt;
        private int _yieldFrame;
        private bool _yieldedAtEndOfFrame;

        internal Coroutine(IEnumerator routine)
        {
            _routine = routine;
            _stack.Push(routine);
        }

        internal bool IsFinished { get; private set; }

        internal IEnumerator Routine => _routine;

        internal void Stop()
        {
            IsFinished = true;
            _stack.Clear();
            _waitingOn = null;
        }

        // What was yielded in a frame waits at least for the next one, WaitForEndOfFrame only for that frame's end.
        internal bool IsReady(bool endOfFrame)
        {
            bool sameFrame = _yieldFrame == Time.frameCount;
            if (_waitingOn is WaitForEndOfFrame)
            {
                return endOfFrame && !(sameFrame && _yieldedAtEndOfFrame);
            }
            if (sameFrame)
            {
                return false;
            }
            switch (_waitingOn)
            {
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= _resumeAt;
                case WaitForSecondsRealtime _:
                    return !endOfFrame && Time.unscaledTime >= _resumeAt;
                case Coroutine other:
                    return !endOfFrame && other.IsFinished;
                case AsyncOperation operation:
                    return !endOfFrame && operation.isDone;
                default:
                    return !endOfFrame;
            }
        }

        internal void Advance()
        {
            while (_stack.Count > 0 && !IsFinished)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (IsFinished)
                {
                    // Stopped by what it ran (its object deactivated, StopAllCoroutines).
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitingOn = current;
                _yieldFrame = Time.frameCount;
                _yieldedAtEndOfFrame = Objects.InEndOfFrame;
                if (current is WaitForSeconds wait)
                {
                    _resumeAt = Time.time + wait._seconds;
                }
                else if (current is WaitForSecondsRealtime waitRealtime)
                {
                    _resumeAt = Time.unscaledTime + waitRealtime._seconds;
                }
                return;
            }
            IsFinished = true;
        }
    }
}
