// Stand-in for Steamworks.GameOverlayActivated_t (Steamworks.NET): the Steam overlay opened or closed.
namespace Steamworks
{
    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }
}
