// Stand-in for the part of Netcode for GameObjects' IL post-processing that sends a client RPC only to its target
// clients: the game's client RPCs run as direct calls, so a call whose ClientRpcParams do not name this process's own
// client (say, the other players in range when there are none, or only a joined player, whose game runs elsewhere) is
// dropped instead of running here, and handed to NetworkManager.StandInClientRpc. Done with Harmony.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using Unity.Collections;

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

        // False (the call is dropped, handed to the stand-in clients) when the RPC's parameters target a list of clients without the local one.
        private static bool Prefix(NetworkBehaviour __instance, MethodBase __originalMethod, object[] __args)
        {
            foreach (object argument in __args)
            {
                if (argument is ClientRpcParams rpcParams && rpcParams.Send.TargetClientIdsNativeArray.HasValue)
                {
                    NativeArray<ulong> targets = rpcParams.Send.TargetClientIdsNativeArray.Value;
                    ulong local = NetworkManager.Singleton != null ? NetworkManager.Singleton.LocalClientId : NetworkManager.ServerClientId;
                    for (int i = 0; i < targets.Count; i++)
                    {
                        if (targets[i] == local)
                        {
                            return true;
                        }
                    }
                    NetworkManager.Singleton?.StandInClientRpc?.Invoke(__instance, __originalMethod.Name, __args);
                    return false;
                }
            }
            return true;
        }
    }
}
