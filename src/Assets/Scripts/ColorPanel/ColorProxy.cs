/*
 * Keeps an object's color in sync over the network. The server holds the value, clients request
 * changes through a server RPC, and every peer raises OnColorUpdate when the value changes. On
 * spawn, the server seeds the value from the local world object unless that color is black. Only
 * the server writes changes back to that object.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class ColorProxy : NetworkBehaviour
    {
        private NetworkVariable<Color> _color = new(default, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        #region NetworkCallbacks
        private void Awake()
        {
            _color.OnValueChanged += (previous, current) => {
                
                OnColorUpdate?.Invoke(current);
                // set local object color
                if(IsServer)
                    GetComponentInChildren<WorldObjectAssociated>().GetWorldObject().SetColor(current);
            };
        }

        public override void OnNetworkSpawn()
        {
            // set server color to local object color if any
            if (IsServer)
            {
                var color = GetComponentInChildren<WorldObjectAssociated>().GetWorldObject().GetColor();
                // only if not black
                if (color.r > 0 || color.g > 0 || color.b > 0)
                {
                    color.a = 1;
                    _color.Value = color;
                }
            }

            // Raised on every peer at spawn so listeners get the starting color even when no
            // change event fires.
            OnColorUpdate?.Invoke(_color.Value);
        }

        #endregion

        #region Public
        public event System.Action<Color> OnColorUpdate;
        public void SetColor(Color color)
        {
            // Before spawn the request is dropped, not queued.
            if (IsSpawned)
                SetColorServerRpc(color);
        }
        #endregion Public

        #region RPC
        [ServerRpc(RequireOwnership = false)]
        private void SetColorServerRpc(Color color)
        {
            // Forced opaque, matching the spawn seeding.
            color.a = 1;
            _color.Value = color;
        }
        #endregion

        #region Getters
        public Color GetColor() => _color.Value;
        #endregion Getters
    }
}
