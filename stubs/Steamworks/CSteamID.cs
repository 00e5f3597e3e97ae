// Stand-in for Steamworks.CSteamID (Steamworks.NET): a Steam account id.
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public static explicit operator ulong(CSteamID that)
        {
            return that.m_SteamID;
        }
    }
}
