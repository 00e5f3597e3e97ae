// Stand-in for Galaxy.Api.GalaxyInstance (GOG Galaxy SDK): entry to the Galaxy interfaces and the errors they throw;
// no one is signed in here.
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

        public class Error : System.Exception
        {
            public Error(string message) : base(message)
            {
            }
        }

        // What Galaxy throws when a call needs a signed-in user.
        public class UnauthorizedAccessError : Error
        {
            public UnauthorizedAccessError(string message) : base(message)
            {
            }
        }
    }
}
