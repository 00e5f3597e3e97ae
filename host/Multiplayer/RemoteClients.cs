using System.Reflection;
using System.Text;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The stand-in for the game running on other machines as clients of this host: a client connects with its version and
    // the session id (the approval as coded decides), and once its player object is spawned it does what its own
    // PlayerMainController does as owner: tells the server it is ready, with its name, and places its player where the server's
    // InitPlayerClientRpc says (the host sees it there). A client leaves by disconnecting.
    public static class RemoteClients
    {
        // What kept the client out (the decline reason, translated), or null once joined.
        public static string Join(string playerName, string version = null)
        {
            string payload = $"{version ?? Application.version}|{Managers.GetManager<SavedDataHandler>().sessionId}";
            NetworkManager.Singleton.StandInClientRpc = OnClientRpc;
            if (!NetworkManager.Singleton.ConnectStandInClient(Encoding.ASCII.GetBytes(payload), out ulong clientId, out string reason))
            {
                return "refused: " + Localization.GetLocalizedString(reason);
            }
            foreach (NetworkObject spawned in NetworkManager.Singleton.SpawnManager.SpawnedObjects.Values)
            {
                if (spawned.IsPlayerObject && spawned.OwnerClientId == clientId)
                {
                    ServerRpcParams sender = new ServerRpcParams { Receive = new ServerRpcReceiveParams { SenderClientId = clientId } };
                    typeof(PlayerMainController).GetMethod("PlayerReadyServerRpc", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(spawned.GetComponent<PlayerMainController>(), new object[] { clientId, playerName, sender });
                    return null;
                }
            }
            return "no player object";
        }

        // The client's game runs InitPlayerClientRpc: its player placed at the position and turned to the heading sent.
        private static void OnClientRpc(NetworkBehaviour target, string rpcName, object[] args)
        {
            if (rpcName == "InitPlayerClientRpc")
            {
                Quaternion rotation = (Quaternion)args[3];
                ((PlayerMainController)target).SetPlayerPlacement((Vector3)args[2], Quaternion.LookRotation(Quaternion.Euler(0.0f, rotation.eulerAngles.y, 0.0f) * Vector3.forward, Vector3.up));
            }
        }

        // The remote player of that name disconnects; false when there is none.
        public static bool Leave(string playerName)
        {
            foreach (PlayerMainController player in Managers.GetManager<PlayersManager>().playersControllers)
            {
                if (!player.IsOwner && player.playerName == playerName)
                {
                    NetworkManager.Singleton.DisconnectClient(player.OwnerClientId);
                    return true;
                }
            }
            return false;
        }
    }
}
