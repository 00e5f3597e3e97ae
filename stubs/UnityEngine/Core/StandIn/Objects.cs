// Host API of the stand-in engine (no Unity counterpart): the live objects, the end-of-frame destroy queue, prefabs, and the events a frame loop hooks into.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// What the host and the frame loop see of the object model.
    /// <para>Destroy: <c>Object.Destroy</c> only queues; <see cref="FlushDestroyed"/> (the loop calls it at the end of a
    /// frame) destroys what is due, after which the objects read as null. <c>DestroyImmediate</c> destroys at once.</para>
    /// <para>Lifecycle hooks: <see cref="ComponentsCreated"/> (after AddComponent, new GameObject, Instantiate or a scene
    /// build has finished, so fields are set), <see cref="ActiveInHierarchyChanged"/>, <see cref="EnabledChanged"/> and
    /// <see cref="Destroying"/> (before the objects read as null).</para>
    /// </summary>
    public static class Objects
    {
        private static readonly List<(Object target, float time)> _pending = new List<(Object target, float time)>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Component> _created = new List<Component>();
        private static bool _behavioursDirty;
        private static int _batchDepth;

        static Objects()
        {
            Lifecycle.Hook();
        }

        /// <summary>Components that came into being in scenes (not in prefabs), raised once they are fully set up.</summary>
        public static event Action<IReadOnlyList<Component>> ComponentsCreated;

        /// <summary>A GameObject in a scene became active or inactive in its hierarchy.</summary>
        public static event Action<GameObject, bool> ActiveInHierarchyChanged;

        /// <summary>A Behaviour's <c>enabled</c> changed.</summary>
        public static event Action<Behaviour, bool> EnabledChanged;

        /// <summary>Objects about to be destroyed by one destroy (components before their GameObject, parents first).</summary>
        public static event Action<IReadOnlyList<Object>> Destroying;

        /// <summary>Every MonoBehaviour not yet destroyed, in creation order (prefab ones too: check <c>gameObject.scene.IsValid()</c>).</summary>
        public static IReadOnlyList<MonoBehaviour> Behaviours
        {
            get
            {
                if (_behavioursDirty)
                {
                    _behaviours.RemoveAll(b => b._destroyed);
                    _behavioursDirty = false;
                }
                return _behaviours;
            }
        }

        /// <summary>True while the end-of-frame coroutines run (what they yield waits for a later frame).</summary>
        internal static bool InEndOfFrame { get; private set; }

        /// <summary>Every GameObject in the loaded scenes and the DontDestroyOnLoad scene, parents before children.</summary>
        public static IEnumerable<GameObject> AllGameObjects
        {
            get
            {
                foreach (SceneData scene in SceneManager.LiveScenes())
                {
                    foreach (GameObject root in scene.Roots.ToArray())
                    {
                        foreach (GameObject gameObject in CollectSubtree(root))
                        {
                            yield return gameObject;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes a prefab: a GameObject outside every scene (not found, never updated) that Instantiate copies.
        /// GameObjects created inside <paramref name="build"/> are prefab parts too; parent them under the root.
        /// One made while a scene is built belongs to that scene, and is destroyed when the scene unloads.
        /// </summary>
        public static GameObject CreatePrefab(string name, Action<GameObject> build = null)
        {
            SceneManager.PushCreationTarget(0);
            try
            {
                GameObject prefab = new GameObject(name);
                build?.Invoke(prefab);
                SceneManager.NotePrefab(prefab);
                return prefab;
            }
            finally
            {
                SceneManager.PopCreationTarget();
            }
        }

        /// <summary>Destroys every queued object whose time has come (the end of the frame for a plain Destroy).</summary>
        public static void FlushDestroyed()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                float now = Time.time;
                List<(Object target, float time)> due = _pending.FindAll(p => p.time <= now);
                if (due.Count == 0)
                {
                    return;
                }
                _pending.RemoveAll(p => p.time <= now);
                foreach ((Object target, float time) entry in due)
                {
                    entry.target._destroyRequested = false;
                    DestroyNow(entry.target);
                }
            }
        }

        /// <summary>Resumes the coroutines that are ready: after Update (<paramref name="endOfFrame"/> false) or at the end of the frame.</summary>
        public static void StepCoroutines(bool endOfFrame)
        {
            InEndOfFrame = endOfFrame;
            try
            {
                foreach (MonoBehaviour behaviour in ScheduledBehaviours())
                {
                    if (!behaviour._destroyed)
                    {
                        behaviour.StepCoroutines(endOfFrame);
                    }
                }
            }
            finally
            {
                InEndOfFrame = false;
            }
        }

        /// <summary>Calls the methods named by Invoke whose time has come.</summary>
        public static void RunDueInvokes()
        {
            foreach (MonoBehaviour behaviour in ScheduledBehaviours())
            {
                if (!behaviour._destroyed)
                {
                    behaviour.RunDueInvokes();
                }
            }
        }

        internal static void Reset()
        {
            _pending.Clear();
            _behaviours.Clear();
            _created.Clear();
            _behavioursDirty = false;
            _batchDepth = 0;
        }

        internal static void BeginBatch()
        {
            _batchDepth++;
        }

        internal static void EndBatch()
        {
            _batchDepth--;
            if (_batchDepth > 0 || _created.Count == 0)
            {
                return;
            }
            List<Component> created = new List<Component>();
            foreach (Component component in _created)
            {
                if (!component._destroyed && component.gameObject != null && component.gameObject._sceneHandle != 0)
                {
                    created.Add(component);
                }
            }
            _created.Clear();
            if (created.Count > 0)
            {
                ComponentsCreated?.Invoke(created);
            }
        }

        internal static void NoteCreated(Component component)
        {
            _created.Add(component);
        }

        internal static void RegisterBehaviour(MonoBehaviour behaviour)
        {
            _behaviours.Add(behaviour);
        }

        internal static void NotifyEnabledChanged(Behaviour behaviour, bool enabled)
        {
            if (behaviour.gameObject != null && behaviour.gameObject._sceneHandle != 0)
            {
                EnabledChanged?.Invoke(behaviour, enabled);
            }
        }

        internal static List<GameObject> CollectSubtree(GameObject root)
        {
            return CollectSubtree(root, true);
        }

        internal static List<GameObject> CollectSubtree(GameObject root, bool includeInactive)
        {
            List<GameObject> result = new List<GameObject>();
            if (includeInactive || root.activeInHierarchy)
            {
                Collect(root.transform, includeInactive, result);
            }
            return result;
        }

        private static void Collect(Transform transform, bool includeInactive, List<GameObject> result)
        {
            result.Add(transform.gameObject);
            foreach (Transform child in transform.Children)
            {
                if (includeInactive || child.gameObject.activeSelf)
                {
                    Collect(child, includeInactive, result);
                }
            }
        }

        internal static bool[] ActiveStates(List<GameObject> gameObjects)
        {
            bool[] states = new bool[gameObjects.Count];
            for (int i = 0; i < states.Length; i++)
            {
                states[i] = gameObjects[i].activeInHierarchy;
            }
            return states;
        }

        internal static void NotifyActiveChanges(List<GameObject> gameObjects, bool[] before)
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                GameObject gameObject = gameObjects[i];
                bool now = gameObject.activeInHierarchy;
                if (now == before[i])
                {
                    continue;
                }
                if (!now)
                {
                    foreach (Component component in gameObject.Components)
                    {
                        if (component is MonoBehaviour behaviour)
                        {
                            behaviour.StopAllCoroutines();
                        }
                    }
                }
                if (gameObject._sceneHandle != 0)
                {
                    ActiveInHierarchyChanged?.Invoke(gameObject, now);
                }
            }
        }

        internal static IEnumerable<T> FindLive<T>(bool includeInactive) where T : Object
        {
            foreach (SceneData scene in SceneManager.LiveScenes())
            {
                foreach (GameObject root in scene.Roots.ToArray())
                {
                    foreach (GameObject gameObject in CollectSubtree(root, includeInactive))
                    {
                        if (gameObject is T found)
                        {
                            yield return found;
                            continue;
                        }
                        foreach (Component component in gameObject.Components)
                        {
                            if (component is T match)
                            {
                                yield return match;
                            }
                        }
                    }
                }
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject gameObject in FindLive<GameObject>(false))
                {
                    if (gameObject.name == name)
                    {
                        return gameObject;
                    }
                }
                return null;
            }
            bool fromRoot = name.StartsWith("/", StringComparison.Ordinal);
            string trimmed = name.TrimStart('/');
            int slash = trimmed.IndexOf('/');
            string first = slash < 0 ? trimmed : trimmed.Substring(0, slash);
            string rest = slash < 0 ? string.Empty : trimmed.Substring(slash + 1);
            foreach (GameObject candidate in FindLive<GameObject>(false))
            {
                if (candidate.name != first || (fromRoot && candidate.transform.parent != null))
                {
                    continue;
                }
                Transform found = rest.Length == 0 ? candidate.transform : candidate.transform.Find(rest);
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        /// <summary>Whether a destroy of the object was requested and is due by now (the end of this frame destroys it).</summary>
        internal static bool IsDestroyDue(Object target)
        {
            if (!target._destroyRequested)
            {
                return false;
            }
            return _pending.Exists(p => ReferenceEquals(p.target, target) && p.time <= Time.time);
        }

        internal static void RequestDestroy(Object target, float delay)
        {
            if (Object.IsNullOrDestroyed(target))
            {
                return;
            }
            if (target is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + target.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            float time = Time.time + Math.Max(0f, delay);
            for (int i = 0; i < _pending.Count; i++)
            {
                if (ReferenceEquals(_pending[i].target, target))
                {
                    if (time < _pending[i].time)
                    {
                        _pending[i] = (target, time);
                    }
                    return;
                }
            }
            target._destroyRequested = true;
            _pending.Add((target, time));
        }

        internal static void DestroyNow(Object target)
        {
            if (Object.IsNullOrDestroyed(target) || target._destroying)
            {
                return;
            }
            if (target._destroyRequested)
            {
                _pending.RemoveAll(p => ReferenceEquals(p.target, target));
                target._destroyRequested = false;
            }
            if (target is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted: destroy the GameObject instead.");
                return;
            }
            if (target is Component component && component.gameObject != null && component.gameObject._destroying)
            {
                return;
            }
            List<Object> doomed = new List<Object>();
            List<GameObject> subtree = null;
            if (target is GameObject gameObject)
            {
                subtree = CollectSubtree(gameObject);
                foreach (GameObject part in subtree)
                {
                    foreach (Component partComponent in part.Components)
                    {
                        doomed.Add(partComponent);
                    }
                    doomed.Add(part);
                }
            }
            else
            {
                doomed.Add(target);
            }
            foreach (Object item in doomed)
            {
                item._destroying = true;
            }
            try
            {
                Destroying?.Invoke(doomed);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            if (subtree != null)
            {
                ((GameObject)target).transform.DetachRaw();
                foreach (GameObject part in subtree)
                {
                    foreach (Component partComponent in part.Components)
                    {
                        MarkDestroyed(partComponent);
                    }
                    part.ClearComponentsRaw();
                    part._destroyed = true;
                }
            }
            else if (target is Component single)
            {
                single.gameObject?.RemoveComponentRaw(single);
                MarkDestroyed(single);
            }
            else
            {
                target._destroyed = true;
            }
        }

        private static void MarkDestroyed(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviour.StopAllCoroutines();
                behaviour.CancelInvoke();
                _behavioursDirty = true;
            }
            component._destroyed = true;
        }

        private static List<MonoBehaviour> ScheduledBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in Behaviours)
            {
                if (behaviour.HasScheduledWork)
                {
                    result.Add(behaviour);
                }
            }
            return result;
        }
    }
}
