// Stand-in for Unity.Netcode.Components.NetworkAnimator (Netcode for GameObjects): an Animator's network sync (one process: nothing to send).

namespace Unity.Netcode.Components
{
    public class NetworkAnimator : NetworkBehaviour
    {
        // Server authority by default; a client-authoritative animator says false.
        protected virtual bool OnIsServerAuthoritative()
        {
            return true;
        }
    }
}
