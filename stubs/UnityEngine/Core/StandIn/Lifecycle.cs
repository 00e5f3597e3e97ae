// Part of the stand-in engine's frame loop (no Unity API): sends the scripts of scenes Awake, OnEnable, Start, OnDisable and OnDestroy, and keeps them in execution order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Hooked to the object model's events. Only scripts of scenes take part (prefab parts never do).
    /// <para>Awake: once, when the script is first active in its hierarchy (at creation when its GameObject is active);
    /// OnEnable: right after, and each time it becomes enabled and active again; OnDisable: when it stops being either;
    /// OnDestroy: when destroyed, if Awake ran; Start: once, before the first update the script takes part in, only while enabled
    /// and not about to be destroyed.</para>
    /// </summary>
    internal static class Lifecycle
    {
        private static readonly List<MonoBehaviour> _scripts = new List<MonoBehaviour>();
        private static long _sequence;
        private static bool _scriptsDirty;

        /// <summary>Subscribes to the object model's events (once, before any object exists).</summary>
        public static void Hook()
        {
            Objects.ComponentsCreated += OnComponentsCreated;
            Objects.ActiveInHierarchyChanged += OnActiveInHierarchyChanged;
            Objects.EnabledChanged += OnEnabledChanged;
            Objects.Destroying += OnDestroying;
        }

        /// <summary>The scripts of scenes not yet destroyed, in execution order (order, then creation); a copy the caller may keep.</summary>
        public static MonoBehaviour[] Scripts()
        {
            if (_scriptsDirty)
            {
                _scripts.RemoveAll(s => s._destroyed || s._destroying);
                _scriptsDirty = false;
            }
            return _scripts.ToArray();
        }

        /// <summary>Calls Start on every script that is enabled and active and has not started yet (those made meanwhile too).</summary>
        public static void RunPendingStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                long before = _sequence;
                StartAll(Scripts());
                if (_sequence == before)
                {
                    return;
                }
            }
        }

        /// <summary>Whether the script takes part in Update / LateUpdate / FixedUpdate now.</summary>
        public static bool IsRunning(MonoBehaviour script)
        {
            return script._started && script._enableSent && !script._destroyed && !script._destroying;
        }

        public static void Reset()
        {
            _scripts.Clear();
            _sequence = 0;
            _scriptsDirty = false;
        }

        private static void StartAll(MonoBehaviour[] scripts)
        {
            foreach (MonoBehaviour script in scripts)
            {
                if (script._started || !script._enableSent || script._destroyed || script._destroying)
                {
                    continue;
                }
                // As in Unity, a script whose destroy (or its GameObject's) is due gets no Start.
                if (Objects.IsDestroyDue(script) || Objects.IsDestroyDue(script.gameObject))
                {
                    continue;
                }
                script._started = true;
                MethodInfo start = ScriptMessages.Of(script.GetType()).Start;
                if (start == null)
                {
                    continue;
                }
                object result = ScriptMessages.Call(script, start);
                if (result is System.Collections.IEnumerator routine && !script._destroyed && script.gameObject.activeInHierarchy)
                {
                    try
                    {
                        script.StartCoroutine(routine);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        private static void OnComponentsCreated(IReadOnlyList<Component> components)
        {
            List<MonoBehaviour> created = new List<MonoBehaviour>();
            foreach (Component component in components)
            {
                if (component is MonoBehaviour script && !script._inLoop && !script._destroyed)
                {
                    script._inLoop = true;
                    script._loopSequence = ++_sequence;
                    Insert(script);
                    created.Add(script);
                }
            }
            created.Sort(CompareOrder);
            foreach (MonoBehaviour script in created)
            {
                Sync(script);
            }
        }

        private static void OnActiveInHierarchyChanged(GameObject gameObject, bool active)
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            gameObject.GetComponents(scripts);
            foreach (MonoBehaviour script in scripts)
            {
                Sync(script);
            }
        }

        private static void OnEnabledChanged(Behaviour behaviour, bool enabled)
        {
            if (behaviour is MonoBehaviour script)
            {
                Sync(script);
            }
        }

        // Components before their GameObject: every script hears OnDisable first, then OnDestroy.
        private static void OnDestroying(IReadOnlyList<Object> doomed)
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (Object item in doomed)
            {
                if (item is MonoBehaviour script && script._inLoop)
                {
                    scripts.Add(script);
                }
            }
            if (scripts.Count == 0)
            {
                return;
            }
            _scriptsDirty = true;
            foreach (MonoBehaviour script in scripts)
            {
                if (script._enableSent)
                {
                    script._enableSent = false;
                    ScriptMessages.Call(script, ScriptMessages.Of(script.GetType()).OnDisable);
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                if (script._awoken)
                {
                    ScriptMessages.Call(script, ScriptMessages.Of(script.GetType()).OnDestroy);
                }
            }
        }

        // Brings the messages sent up to the script's state: Awake when first active, OnEnable / OnDisable when that changed.
        private static void Sync(MonoBehaviour script)
        {
            if (!script._inLoop || script._destroyed || script._destroying)
            {
                return;
            }
            ScriptMessages messages = ScriptMessages.Of(script.GetType());
            if (!script._awoken && script.gameObject.activeInHierarchy)
            {
                script._awoken = true;
                ScriptMessages.Call(script, messages.Awake);
            }
            if (!script._awoken || script._destroyed || script._destroying)
            {
                return;
            }
            bool shouldBeEnabled = script.isActiveAndEnabled;
            if (shouldBeEnabled && !script._enableSent)
            {
                script._enableSent = true;
                ScriptMessages.Call(script, messages.OnEnable);
            }
            else if (!shouldBeEnabled && script._enableSent)
            {
                script._enableSent = false;
                ScriptMessages.Call(script, messages.OnDisable);
            }
        }

        private static void Insert(MonoBehaviour script)
        {
            int low = 0;
            int high = _scripts.Count;
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (CompareOrder(_scripts[middle], script) <= 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle;
                }
            }
            _scripts.Insert(low, script);
        }

        private static int CompareOrder(MonoBehaviour a, MonoBehaviour b)
        {
            int byOrder = ScriptMessages.Of(a.GetType()).Order.CompareTo(ScriptMessages.Of(b.GetType()).Order);
            return byOrder != 0 ? byOrder : a._loopSequence.CompareTo(b._loopSequence);
        }
    }
}
