// Stand-in for SteamManager (Steamworks.NET's sample MonoBehaviour, global namespace): tells whether Steam started.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    /// <summary>
    /// True once the Steam API has been initialised. The Steam client is not running here, so the API never
    /// initialises and this stays false, as it does in the real game when Steam is closed.
    /// </summary>
    public static bool Initialized
    {
        get { return false; }
    }
}
