// Stand-in for Steamworks.SteamUtils (Steamworks.NET): Steam Deck and the gamepad text keyboard; Steam is not running.
namespace Steamworks
{
    public static class SteamUtils
    {
        /// <summary>Whether the game runs on a Steam Deck; Steam is not running, so it cannot say: false.</summary>
        public static bool IsSteamRunningOnSteamDeck()
        {
            return false;
        }

        /// <summary>Opens Steam's on-screen keyboard; there is none without Steam: false (not shown).</summary>
        public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode,
            string pchDescription, uint unCharMax, string pchExistingText)
        {
            return false;
        }

        /// <summary>Length of the text typed on Steam's keyboard; nothing was typed: 0.</summary>
        public static uint GetEnteredGamepadTextLength()
        {
            return 0;
        }

        /// <summary>The text typed on Steam's keyboard; nothing was typed: empty and false.</summary>
        public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText)
        {
            pchText = string.Empty;
            return false;
        }
    }
}
