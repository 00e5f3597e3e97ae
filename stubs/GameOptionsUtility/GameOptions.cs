// Stand-in for GameOptionsUtility.GameOptions (GameOptionsUtility package): applies every option set at once.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GameOptionsUtility
{
    public static class GameOptions
    {
        private static List<Type> _optionTypes;

        /// <summary>
        /// Applies every option set. The package lists them in its settings asset; here they are the concrete
        /// subclasses of <see cref="GameOption"/> in the loaded assemblies, in a fixed (name) order.
        /// </summary>
        public static void Apply()
        {
            MethodInfo get = typeof(GameOption).GetMethod(nameof(GameOption.Get), BindingFlags.Public | BindingFlags.Static);
            foreach (Type type in GetOptionTypes())
            {
                GameOption option = (GameOption)get.MakeGenericMethod(type).Invoke(null, null);
                option.Apply();
            }
        }

        private static List<Type> GetOptionTypes()
        {
            if (_optionTypes != null)
            {
                return _optionTypes;
            }
            List<Type> found = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && !type.IsAbstract && type.IsSubclassOf(typeof(GameOption)))
                    {
                        found.Add(type);
                    }
                }
            }
            found.Sort((a, b) => string.CompareOrdinal(a.FullName, b.FullName));
            _optionTypes = found;
            return found;
        }
    }
}
