// Stand-in for Galaxy.Api.IStats (GOG Galaxy SDK): stats and achievements; no one is signed in, so nothing is kept
// on Galaxy's side: the stand-in keeps the achievements it was asked to unlock and refuses them as Galaxy does.
using System.Collections.Generic;

namespace Galaxy.Api
{
    public class IStats
    {
        private readonly List<string> _achievementsAsked = new List<string>();

        /// <summary>The achievement names SetAchievement was called with, in order (no Galaxy counterpart).</summary>
        public IReadOnlyList<string> AchievementsAsked => _achievementsAsked;

        /// <summary>Unlocks an achievement for the signed-in user; no one is signed in to Galaxy: throws, as Galaxy does.</summary>
        public void SetAchievement(string name)
        {
            _achievementsAsked.Add(name);
            throw new GalaxyInstance.UnauthorizedAccessError("No user is signed in to GOG Galaxy");
        }

        /// <summary>Sends stats and achievements to Galaxy; no one is signed in: nothing to send.</summary>
        public void StoreStatsAndAchievements()
        {
        }
    }
}
