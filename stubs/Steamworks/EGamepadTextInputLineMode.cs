// Stand-in for Steamworks.EGamepadTextInputLineMode (Steamworks.NET): single or multiple lines on Steam's keyboard.
namespace Steamworks
{
    public enum EGamepadTextInputLineMode
    {
        k_EGamepadTextInputLineModeSingleLine = 0,
    }
}
