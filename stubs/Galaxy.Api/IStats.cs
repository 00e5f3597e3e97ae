// Stand-in for Galaxy.Api.IStats (GOG Galaxy SDK): stats and achievements; no one is signed in, so nothing is kept.
namespace Galaxy.Api
{
    public class IStats
    {
        /// <summary>Unlocks an achievement for the signed-in user; no one is signed in to Galaxy: does nothing.</summary>
        public void SetAchievement(string name)
        {
        }

        /// <summary>Sends stats and achievements to Galaxy; no one is signed in: nothing to send.</summary>
        public void StoreStatsAndAchievements()
        {
        }
    }
}
