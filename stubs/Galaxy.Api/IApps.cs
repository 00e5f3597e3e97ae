// Stand-in for Galaxy.Api.IApps (GOG Galaxy SDK): owned products; no one is signed in, so no DLC is installed.
namespace Galaxy.Api
{
    public class IApps
    {
        /// <summary>Whether a DLC is installed; Galaxy is not signed in, so no DLC ownership is known: not installed.</summary>
        public bool IsDlcInstalled(ulong productID)
        {
            return false;
        }
    }
}
