using UnityEngine;
using Unity.Netcode;

namespace SpaceCraft
{
    public class ActionnableInteractiveProxy : NetworkBehaviour
    {
        [SerializeField] private float _shareDistance = 100;

        /// <summary>
        /// The asker disables its own interaction at once. The server relays only to other clients
        /// within _shareDistance, so the asker is never sent its own broadcast.
        /// </summary>
        public void BroadcastToAllClients()
        {
            BroadcastToAllClientsServerRpc();

            // disable interaction for asker here
            OnAction();
        }

        [ServerRpc(RequireOwnership = false)]
        private void BroadcastToAllClientsServerRpc(ServerRpcParams serverRpcParams = new())
        {
            // send message to all in range but sender, which already disabled its interaction
            BroadcastToAllClientsClientRpc(NetworkUtils.GetAllButSenderClientParamsInRange(_shareDistance, serverRpcParams, null));
        }

        [ClientRpc]
        private void BroadcastToAllClientsClientRpc(ClientRpcParams clientRpcParams = new())
        {
            OnAction();
        }

        /// <summary>
        /// Runs on the asker and on every client that receives the relay.
        /// </summary>
        private void OnAction()
        {
            // disable interaction for current receiver
            GetComponentInChildren<ActionnableInteractive>().OnActionInteractive(false);
        }
    }
}
