// Stand-in for Steamworks.SteamApps (Steamworks.NET): DLC and launch data; Steam is not running.
namespace Steamworks
{
    public static class SteamApps
    {
        /// <summary>Whether a DLC is installed; without Steam no DLC ownership can be checked: not installed.</summary>
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return false;
        }

        /// <summary>The command line Steam launched the game with; the game was not launched by Steam: empty.</summary>
        public static int GetLaunchCommandLine(out string pszCommandLine, int cubCommandLine)
        {
            pszCommandLine = string.Empty;
            return 0;
        }
    }
}
