// Stand-in for the part of Netcode for GameObjects' IL post-processing that sends a client RPC only to its target
// clients: the game's client RPCs run as direct calls, so a call whose ClientRpcParams name no client at all (say,
// the other players in range when there are none) is dropped instead of running on the host. Done with Harmony.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace Unity.Netcode
{
    internal static class ClientRpcDelivery
    {
        private static readonly HashSet<Assembly> _patched = new HashSet<Assembly>();
        private static readonly Harmony _harmony = new Harmony("StandIn.ClientRpcDelivery");

        // Patches the client RPCs that take ClientRpcParams in every loaded assembly that has network behaviours.
        public static void Install()
        {
            HarmonyMethod prefix = new HarmonyMethod(typeof(ClientRpcDelivery).GetMethod(nameof(Prefix), BindingFlags.Static | BindingFlags.NonPublic));
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly == typeof(ClientRpcDelivery).Assembly || !_patched.Add(assembly))
                {
                    continue;
                }
                foreach (Type type in Types(assembly))
                {
                    if (!typeof(NetworkBehaviour).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.IsDefined(typeof(ClientRpcAttribute)) && Array.Exists(method.GetParameters(), p => p.ParameterType == typeof(ClientRpcParams)))
                        {
                            _harmony.Patch(method, prefix);
                        }
                    }
                }
            }
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }

        // False (the call is dropped) when the RPC's parameters target an empty list of clients.
        private static bool Prefix(object[] __args)
        {
            foreach (object argument in __args)
            {
                if (argument is ClientRpcParams rpcParams && rpcParams.Send.TargetClientIdsNativeArray.HasValue)
                {
                    return rpcParams.Send.TargetClientIdsNativeArray.Value.Count > 0;
                }
            }
            return true;
        }
    }
}
