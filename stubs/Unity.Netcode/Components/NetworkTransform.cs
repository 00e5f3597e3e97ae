// Stand-in for Unity.Netcode.Components.NetworkTransform (Netcode for GameObjects): the transform's sync settings and Teleport (one process: nothing to send).
using System;
using UnityEngine;

namespace Unity.Netcode.Components
{
    [DisallowMultipleComponent]
    public class NetworkTransform : NetworkBehaviour
    {
        /// <summary>
        /// These settings are never read here; Unity uses them to pick what to sync.
        /// </summary>
        public float PositionThreshold = 0.001f;

        public float RotAngleThreshold = 0.01f;

        public bool SyncRotAngleX = true;

        public bool SyncRotAngleZ = true;

        // Server authority by default; a client-authoritative transform says false.
        protected virtual bool OnIsServerAuthoritative()
        {
            return true;
        }

        // Moves the object at once (no interpolation); once spawned, only the authority (server or owner) may do it.
        public void Teleport(Vector3 newPosition, Quaternion newRotation, Vector3 newScale)
        {
            if (IsSpawned && !(OnIsServerAuthoritative() ? IsServer : IsOwner))
            {
                throw new InvalidOperationException("Teleporting on non-authoritative side is not allowed!");
            }
            transform.position = newPosition;
            transform.rotation = newRotation;
            transform.localScale = newScale;
        }
    }
}
