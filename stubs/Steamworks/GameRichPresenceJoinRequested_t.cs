// Stand-in for Steamworks.GameRichPresenceJoinRequested_t (Steamworks.NET): a friend's join request.
namespace Steamworks
{
    public struct GameRichPresenceJoinRequested_t
    {
        public string m_rgchConnect;
    }
}
