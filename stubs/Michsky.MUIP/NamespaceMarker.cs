// Stand-in for the Michsky.MUIP namespace (Modern UI Pack): the game has `using Michsky.MUIP;` but uses none of its types.
namespace Michsky.MUIP
{
    /// <summary>Exists only so that the namespace Michsky.MUIP is declared and the game's `using` directives compile.</summary>
    internal static class NamespaceMarker
    {
    }
}
