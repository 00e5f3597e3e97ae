/*
 * Sets a Steam achievement by id and stores stats, doing nothing in prologue builds or when Steam
 * is not initialized.
 */
using Steamworks;

namespace SpaceCraft
{
    public static class SteamAchievements
    {
        public static void UnLockSteamAchievement(string achievementStringId)
        {
            if (GameConfig.IsPrologue)
            {
                return;
            }
            if (SteamManager.Initialized)
            {
                SteamUserStats.SetAchievement(achievementStringId);
                SteamUserStats.StoreStats();
            }
        }

    }
}
