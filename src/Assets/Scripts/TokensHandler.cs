/*
 * Networked token counter kept as a scene singleton. The current tokens, an all-time total and a
 * trading flag live in network variables, so clients read the values the server holds. A gain goes
 * from any caller to the server through an RPC, which updates both totals and then tells every
 * client to show a popup. The other setters write the variables directly.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class TokensHandler : NetworkBehaviour
    {
        /// <summary>
        /// Assigned when the object spawns on the network, so it is null before spawning.
        /// </summary>
        public static TokensHandler Instance;
        private NetworkVariable<int> _tokensNumber = new NetworkVariable<int>(0);
        private NetworkVariable<int> _allTimeTerraTokens = new NetworkVariable<int>(0);
        private NetworkVariable<bool> _isTradingActivated = new NetworkVariable<bool>(false);

        public override void OnNetworkSpawn()
        {
            Debug.Log("TokensHandler: Network Spawn!");
            Instance = this;
        }

        public override void OnDestroy()
        {
            // Cleared only when this object is still the registered instance, so destroying a
            // stale copy leaves a newer one in place.
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }

        public void SetTotalTokens(int tokensNumber)
        {
            _tokensNumber.Value = tokensNumber;
        }

        public int GetTokensNumber()
        {
            return _tokensNumber.Value;
        }

        public void GainTokens(int tokensGained)
        {
            this.GainTokensServerRpc(tokensGained);
        }

        /// <summary>
        /// RequireOwnership is false, so any client may request a gain, not only the owner of this
        /// object.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void GainTokensServerRpc(int tokensGained)
        {
            _tokensNumber.Value += tokensGained;
            _allTimeTerraTokens.Value += tokensGained;
            // A negative amount still lowers both totals without a popup, e.g. -3 takes 3 off the
            // current count and 3 off the all-time count.
            if (tokensGained > 0)
            {
                this.GainTokensClientRpc(tokensGained);
            }
        }

        [ClientRpc]
        private void GainTokensClientRpc(int tokensGained)
        {
            Managers.GetManager<PopupsHandler>().PopupNewTokens(tokensGained);
        }

        /// <summary>
        /// Only the current count drops; the all-time total is left as it is.
        /// </summary>
        public void LoseTokens(int tokensGained)
        {
            _tokensNumber.Value -= tokensGained;
        }

        public bool GetIsTradingActivated()
        {
            return _isTradingActivated.Value;
        }

        public void SetIsTradingActivated(bool isTradingActivated)
        {
            _isTradingActivated.Value = isTradingActivated;
        }

        public int GetAllTimeTokensNumber()
        {
            return _allTimeTerraTokens.Value;
        }

        public void SetAllTimeTokensNumber(int allTimeTerraTokens)
        {
            _allTimeTerraTokens.Value = allTimeTerraTokens;
        }
    }
}
