// Stand-in for GameOptionsUtility.GameOption (GameOptionsUtility package): base of the game's option sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameOptionsUtility
{
    /// <summary>
    /// A set of options (general, controls...). The game's subclasses keep their values in PlayerPrefs and push them
    /// to the game in <see cref="Apply"/>. There is one instance of each subclass, made the first time it is asked for.
    /// </summary>
    public abstract class GameOption : ScriptableObject
    {
        private static readonly Dictionary<Type, GameOption> _instances = new Dictionary<Type, GameOption>();

        /// <summary>Pushes the stored values of this option set to the running game.</summary>
        public abstract void Apply();

        /// <summary>The single instance of the option set <typeparamref name="T"/>.</summary>
        public static T Get<T>() where T : GameOption
        {
            if (_instances.TryGetValue(typeof(T), out GameOption existing) && existing != null)
            {
                return (T)existing;
            }
            T created = ScriptableObject.CreateInstance<T>();
            _instances[typeof(T)] = created;
            return created;
        }
    }
}
