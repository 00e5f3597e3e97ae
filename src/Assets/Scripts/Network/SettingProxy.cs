using Unity.Netcode;

namespace SpaceCraft
{
    ///<summary>
    /// This class is used as a network proxy to get or set the setting of the connected game object. 
    /// It's linked to the world object associated to the game object, that handle the setting property.
    /// </summary>
    public class SettingProxy : NetworkBehaviour
    {
        private NetworkVariable<int> _setting = new NetworkVariable<int>();
        public event System.Action<int> OnSettingUpdate;

        private void Awake()
        {
            // Fires on every peer. Only the server copies the value into the world object, so the
            // world object keeps the stored setting and clients only notify listeners.
            _setting.OnValueChanged += (previous, current) =>
            {
                this.OnSettingUpdate?.Invoke(current);
                if (this.IsServer)
                    base.GetComponentInChildren<WorldObjectAssociated>().GetWorldObject().SetSetting(current);
            };
        }

        public override void OnNetworkSpawn()
        {
            // In case of server, give current setting to network variable and thus all client.
            if (this.IsServer)
            {
                int setting = base.GetComponentInChildren<WorldObjectAssociated>().GetWorldObject().GetSetting();
                // Writes only when the world object differs from the network value, so spawning
                // with an unchanged setting doesn't push the same value back.
                if (setting != _setting.Value)
                    _setting.Value = setting;
            }
            // Else just get current value for the client. Callback has to be called directly as no event will be get by network variable.
            else
            {
                // A client receives the initial value as spawn state, not as a change, so
                // listeners have to be given it here.
                this.OnSettingUpdate?.Invoke(_setting.Value);
            }
        }

        /// <summary>
        /// Set setting of the connected game object.
        /// </summary>
        /// <param name="setting">New setting</param>
        public void SetSetting(int setting)
        {
            // Every change goes through the server, including the server's own, so the write
            // happens in one place.
            this.SetSettingServerRpc(setting);
        }

        /// <summary>
        /// Set setting of the connected game object RPC.
        /// </summary>
        /// <param name="setting">New setting</param>
        [ServerRpc(RequireOwnership = false)]
        private void SetSettingServerRpc(int setting)
        {
            // Ignores requests that arrive after the network has stopped listening.
            if (this.NetworkManager == null || !this.NetworkManager.IsListening)
                return;
            _setting.Value = setting;
        }

        /// <summary>
        /// Get integer representation of the setting.
        /// </summary>
        /// <returns>Integer value of the setting</returns>
        public int GetSetting()
        {
            return _setting.Value;
        }

    }
}
