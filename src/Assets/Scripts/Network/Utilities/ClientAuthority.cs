/*
 * Network transform and animator variants whose authority override returns false, so the owning
 * client drives the position and animation state instead of the server.
 */
using __GEN;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

namespace SpaceCraft.Network.Utilities.ClientAuthority
{
    [DisallowMultipleComponent]
    public class ClientNetworkTransform : NetworkTransform
    {
        protected override bool OnIsServerAuthoritative()
        {
            return false;
        }
    }

    [DisallowMultipleComponent]
    public class ClientNetworkAnimator : NetworkAnimator
    {
        protected override bool OnIsServerAuthoritative()
        {
            return false;
        }
    }
}
