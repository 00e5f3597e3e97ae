/*
 * Extension helpers that strip or reconfigure components across a GameObject hierarchy. Most rely
 * on GetComponentsInChildren, which also returns components on the root object itself and skips
 * inactive objects by default.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public static class GameObjects
    {
        public static void DestroyAllChildren(this GameObject _gameObject, bool _fromEditor = false)
        {
            // Children are visited from the last index down, so indices stay valid while
            // DestroyImmediate removes children at once; with 3 children the order is 2, 1, 0.
            for (int i = _gameObject.transform.childCount - 1; i > -1; i--)
            {
                if (!_fromEditor)
                {
                    GameObject.Destroy(_gameObject.transform.GetChild(i).gameObject);
                }

                if (_fromEditor)
                {
                    // DestroyImmediate is used for the editor path because Destroy cannot be used
                    // in edit mode.
                    GameObject.DestroyImmediate(_gameObject.transform.GetChild(i).gameObject);
                }
            }
        }

        public static void RemoveParticlesOnChildren(this GameObject _gameObject)
        {
            ParticleSystem[] _particles = _gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem _particle in _particles)
            {
                // Deactivates the whole GameObject holding the particle system, so its other
                // components and children go inactive too.
                _particle.gameObject.SetActive(false);
            }
        }

        public static void RemoveCollidersOnChildren(this GameObject _gameObject, bool _onlyNotTrigger = false)
        {
            Collider[] _colliders = _gameObject.GetComponentsInChildren<Collider>();
            foreach (Collider _collider in _colliders)
            {
                // When _onlyNotTrigger is true, trigger colliders are kept; when false, every
                // collider found is destroyed.
                if (_onlyNotTrigger && !_collider.isTrigger)
                {
                    GameObject.Destroy(_collider);
                }
                else if (!_onlyNotTrigger)
                {
                    GameObject.Destroy(_collider);
                }
            }
        }

        public static void DestroyComponentsInChildren<T>(this GameObject gameObject) where T : Component
        {
            T[] _components = gameObject.GetComponentsInChildren<T>();
            foreach (T _component in _components)
            {
                GameObject.Destroy(_component);
            }
        }

        /// <summary>
        /// Unlike the other helpers, this is not an extension method, so callers must write
        /// GameObjects.SetKinematicOnChildren(obj, value).
        /// </summary>
        public static void SetKinematicOnChildren(GameObject _gameObject, bool _isKinematic)
        {
            Rigidbody[] _rigidbodies = _gameObject.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody _rigidbody in _rigidbodies)
            {
                _rigidbody.isKinematic = _isKinematic;
            }
        }

        public static void SetLayerRecursively(this Transform parent, int layer)
        {
            parent.gameObject.layer = layer;
            for (int i = 0, _count = parent.childCount; i < _count; i++)
            {
                // Recursion is depth-first, so every descendant at any depth gets the layer, not
                // only direct children.
                SetLayerRecursively(parent.GetChild(i), layer);
            }
        }
    }

}
