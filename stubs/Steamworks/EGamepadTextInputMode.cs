// Stand-in for Steamworks.EGamepadTextInputMode (Steamworks.NET): kind of text Steam's keyboard takes.
namespace Steamworks
{
    public enum EGamepadTextInputMode
    {
        k_EGamepadTextInputModeNormal = 0,
    }
}
