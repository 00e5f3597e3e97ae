using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace SpaceCraft
{
    // Global coroutine that updates a set of components in a non - blocking way
    // This base class is responsible for updating a list of components of a given type
    // The update of the whole list is split into multiple frames
    // It avoids updating everything at the same time, and thus improves performance
    // It avoids asynchronous situation where some components would be updated at different rate than some others
    public class GlobalCoroutineUpdater<T, TT> : MonoBehaviour where T : GlobalCoroutineUpdater<T, TT> where TT : MonoBehaviour
    {
        /// <summary>
        /// Static members are separate for each closed generic type, so each derived T has its own
        /// set, coroutine and batch size.
        /// </summary>
        protected static int _componentsCount { get { return _components == null ? 0 : _components.Count; } }
        private static Coroutine _coroutine = null;
        private static HashSet<T> _components = null;
        private static bool _loopModified = false;
        protected static int _numUpdatesPerFrame = 30;

        private void Start()
        {
            // If this is the first component, create the list of components and start the coroutine
            if (_components == null)
            {
                _components = new HashSet<T>();
                // Started once per T on the TT manager, not on a component, so any single
                // component can be destroyed without stopping the loop.
                _coroutine = Managers.GetManager<TT>().StartCoroutine(UpdateGlobalCoroutine());
                // Runs once per T, before the first component is added.
                StartStaticImpl();
            }
            _components.Add(this as T);
            // The running pass checks this at its next frame boundary and abandons a foreach that
            // the set change would invalidate.
            _loopModified = true;
            StartImpl();
        }

        private void OnDestroy()
        {
            if (_components != null)
            {
                _components.Remove(this as T);
                if (_components.Count == 0)
                {
                    // Skips stopping while the scene unloads or the manager is gone.
                    if (this.gameObject.scene.isLoaded && _coroutine != null && Managers.GetManager<TT>() != null)
                    {
                        Managers.GetManager<TT>().StopCoroutine(_coroutine);
                    }
                    _coroutine = null;
                    // Resetting to null makes the next Start recreate the set and restart the
                    // coroutine.
                    _components = null;
                }
            }
            _loopModified = true;
            OnDestroyImpl();
        }

        // To implement in derived classes
        protected virtual void StartImpl() { }
        protected virtual void StartStaticImpl() { }
        protected virtual void OnDestroyImpl() { }
        protected virtual bool ShouldStopCoroutine() { return false; }
        protected virtual bool IsUpdateReady() { return true; }
        protected virtual void UpdateComponent() { }
        protected virtual void PreUpdateComponents() { }

        private IEnumerator UpdateGlobalCoroutine()
        {
            while (true)
            {
                if (ShouldStopCoroutine())
                {
                    break;
                }

                if (_components != null && IsUpdateReady())
                {
                    int _count = 0;
                    _loopModified = false;
                    PreUpdateComponents();
                    foreach (T _component in _components)
                    {
                        if (_component != null)
                        {
                            _component.UpdateComponent();
                        }
                        _count++;
                        // Every n updates, wait for the next frame
                        if (_count == _numUpdatesPerFrame)
                        {
                            yield return null;
                            _count = 0;
                            // If the list of components has changed, break
                            if (_loopModified)
                            {
                                // Leaves only the foreach; the next pass starts again from the
                                // first component.
                                break;
                            }
                            PreUpdateComponents();
                        }
                    }
                }

                yield return null;
            }
        }
    }
}
