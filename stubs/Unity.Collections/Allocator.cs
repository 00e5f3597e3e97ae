// Stand-in for Unity.Collections.Allocator (Unity Collections package): the values the game uses.
namespace Unity.Collections
{
    public enum Allocator
    {
        Persistent = 4
    }
}
