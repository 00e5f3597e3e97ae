// Stand-in for Steamworks.GamepadTextInputDismissed_t (Steamworks.NET): Steam's keyboard was closed.
namespace Steamworks
{
    public struct GamepadTextInputDismissed_t
    {
        public bool m_bSubmitted;
    }
}
