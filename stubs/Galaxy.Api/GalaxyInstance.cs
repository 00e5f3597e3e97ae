// Stand-in for Galaxy.Api.GalaxyInstance (GOG Galaxy SDK): entry to the Galaxy interfaces; no one is signed in here.
namespace Galaxy.Api
{
    public static class GalaxyInstance
    {
        private static readonly IStats _stats = new IStats();
        private static readonly IApps _apps = new IApps();

        public static IStats Stats()
        {
            return _stats;
        }

        public static IApps Apps()
        {
            return _apps;
        }
    }
}
