/*
 * Computes a world-space box enclosing a GameObject's renderers and picks random points inside a
 * box. Renderers are gathered into one shared static list, and the sampling overloads use either
 * Unity's global generator or a caller-owned one.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SpaceCraft
{
    public static class BoundsHelper
    {
        /// <summary>
        /// Reused across calls to avoid allocating a list, so each call clears it first.
        /// </summary>
        static List<Renderer> _children = new List<Renderer> ();
        
        public static Bounds GetBoundsOfChildren(GameObject _gameObject, System.Func<GameObject, bool> validateCallback = null)
        {
            // Starts as a zero-size box at the object's position, so with no accepted renderers
            // the result is just that point.
            Bounds bounds = new Bounds(_gameObject.transform.position, new Vector3(0, 0, 0));
            _children.Clear();
            _gameObject.GetComponentsInChildren(_children);
            if (_children.Count > 0)
            {
                foreach (var _child in _children)
                {
                    if (validateCallback == null || validateCallback(_child.gameObject))
                    {
                        bounds.Encapsulate(_child.bounds);   
                    }
                }
            }
            return bounds;
        }
        
        public static Vector3 RandomPointInBounds(Bounds bounds) {
            return new Vector3(
                Random.Range(bounds.min.x, bounds.max.x),
                Random.Range(bounds.min.y, bounds.max.y),
                Random.Range(bounds.min.z, bounds.max.z)
            );
        }
        
        /// <summary>
        /// The generator is passed by ref so its state advances between calls.
        /// </summary>
        public static Vector3 RandomPointInBounds(Bounds bounds, ref Unity.Mathematics.Random random) {
            return random.NextFloat3(bounds.min, bounds.max);
        }
    }
}
