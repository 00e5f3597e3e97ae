// Stand-in for Steamworks.SteamFriends (Steamworks.NET): friends and overlay; Steam is not running.
namespace Steamworks
{
    public static class SteamFriends
    {
        /// <summary>Sets a rich presence key; no Steam client to receive it: false.</summary>
        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            return false;
        }

        /// <summary>Opens the overlay's invite dialog; there is no overlay without Steam, so nothing opens.</summary>
        public static void ActivateGameOverlayInviteDialogConnectString(string pchConnectString)
        {
        }

        /// <summary>The signed-in user's name; no one is signed in to Steam here: empty.</summary>
        public static string GetPersonaName()
        {
            return string.Empty;
        }
    }
}
