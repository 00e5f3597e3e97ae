// Part of the stand-in engine's frame loop (no Unity API): a script type's message methods (Awake, Update, ...), found once by reflection, and its execution order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Unity calls a script's messages by name, whether private or public, declared on the class or a base class
    /// (the most derived one wins). They are looked up once per type.
    /// </summary>
    internal sealed class ScriptMessages
    {
        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, ScriptMessages> _byType = new Dictionary<Type, ScriptMessages>();

        private ScriptMessages(Type type)
        {
            Awake = Find(type, "Awake");
            OnEnable = Find(type, "OnEnable");
            Start = Find(type, "Start");
            Update = Find(type, "Update");
            LateUpdate = Find(type, "LateUpdate");
            FixedUpdate = Find(type, "FixedUpdate");
            OnDisable = Find(type, "OnDisable");
            OnDestroy = Find(type, "OnDestroy");
            DefaultExecutionOrder attribute = type.GetCustomAttribute<DefaultExecutionOrder>(true);
            Order = attribute == null ? 0 : attribute.order;
        }

        public MethodInfo Awake { get; }

        public MethodInfo OnEnable { get; }

        public MethodInfo Start { get; }

        public MethodInfo Update { get; }

        public MethodInfo LateUpdate { get; }

        public MethodInfo FixedUpdate { get; }

        public MethodInfo OnDisable { get; }

        public MethodInfo OnDestroy { get; }

        /// <summary>[DefaultExecutionOrder]: lower runs first.</summary>
        public int Order { get; }

        public static ScriptMessages Of(Type type)
        {
            if (!_byType.TryGetValue(type, out ScriptMessages messages))
            {
                messages = new ScriptMessages(type);
                _byType[type] = messages;
            }
            return messages;
        }

        /// <summary>Calls a message; what it throws is logged (as Unity does) and the caller goes on. Returns what it returned.</summary>
        public static object Call(MonoBehaviour behaviour, MethodInfo method)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, DeclaredInstance, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }
    }
}
