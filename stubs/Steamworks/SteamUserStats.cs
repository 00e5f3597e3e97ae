// Stand-in for Steamworks.SteamUserStats (Steamworks.NET): achievements; Steam is not running, so nothing is stored.
namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>Unlocks an achievement; without a running Steam client there is nothing to unlock: false.</summary>
        public static bool SetAchievement(string pchName)
        {
            return false;
        }

        /// <summary>Sends the stats to Steam; without a running Steam client nothing is sent: false.</summary>
        public static bool StoreStats()
        {
            return false;
        }
    }
}
