/*
 * Sets a GOG Galaxy achievement by id and stores it, skipping prologue builds and swallowing any
 * exception.
 */
using System;
using Galaxy.Api;

namespace SpaceCraft
{
    public static class GogAchievements
    {
        public static void UnLockGogAchievement(string achievementStringId)
        {
            if (GameConfig.IsPrologue)
            {
                return;
            }
            try
            {
                // The achievement persists only through the store call that follows.
                GalaxyInstance.Stats().SetAchievement(achievementStringId);
                GalaxyInstance.Stats().StoreStatsAndAchievements();
            }
            catch (Exception)
            {
            }
        }
    }
}
