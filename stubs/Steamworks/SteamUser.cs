// Stand-in for Steamworks.SteamUser (Steamworks.NET): the signed-in user; Steam is not running.
namespace Steamworks
{
    public static class SteamUser
    {
        /// <summary>The signed-in user's id; no one is signed in, so the invalid id (0).</summary>
        public static CSteamID GetSteamID()
        {
            return new CSteamID(0);
        }
    }
}
