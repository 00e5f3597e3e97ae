// Part of the stand-in engine (no Unity API): one frame of Unity's player loop, run by Engine.Step.
using System;
using System.Reflection;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// A frame: time moves on by the frame time; fixed steps (FixedUpdate, then the physics trigger pass) for each
    /// fixed time step the game time went through; Start of new scripts; Update; coroutines; due Invokes; LateUpdate;
    /// the input frame ends; end-of-frame coroutines; queued scene loads; queued destroys.
    /// </summary>
    internal static class PlayerLoop
    {
        private const float Tolerance = 1e-5f;

        private static float _fixedAccumulator;

        public static void Step(float frameTime, float fixedTime)
        {
            Engine.AdvanceTime(frameTime);
            float frameDelta = Time.deltaTime;
            if (fixedTime > 0f)
            {
                _fixedAccumulator += frameDelta;
                while (_fixedAccumulator >= fixedTime - Tolerance)
                {
                    _fixedAccumulator -= fixedTime;
                    Time.deltaTime = fixedTime;
                    Lifecycle.RunPendingStarts();
                    RunMessage(m => m.FixedUpdate);
                    Guard(() => Physics.Simulate(fixedTime));
                }
                Time.deltaTime = frameDelta;
            }
            Lifecycle.RunPendingStarts();
            RunMessage(m => m.Update);
            Guard(() => Objects.StepCoroutines(false));
            Guard(Objects.RunDueInvokes);
            RunMessage(m => m.LateUpdate);
            Guard(UnityEngine.InputSystem.InputSystem.EndFrame);
            Guard(() => Objects.StepCoroutines(true));
            Guard(Scenes.ProcessPending);
            Guard(Objects.FlushDestroyed);
        }

        public static void Reset()
        {
            _fixedAccumulator = 0f;
            Lifecycle.Reset();
        }

        private static void RunMessage(Func<ScriptMessages, MethodInfo> which)
        {
            foreach (MonoBehaviour script in Lifecycle.Scripts())
            {
                if (!Lifecycle.IsRunning(script))
                {
                    continue;
                }
                MethodInfo method = which(ScriptMessages.Of(script.GetType()));
                if (method != null)
                {
                    ScriptMessages.Call(script, method);
                }
            }
        }

        // Work of the loop itself that runs game code: what escapes is logged, and the frame goes on.
        private static void Guard(Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
