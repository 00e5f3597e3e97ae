// Stand-in for Unity.Collections.LowLevel.Unsafe.UnsafeUtility (Unity Collections package): the game only names its
// namespace in a using, so the class is here for that namespace to exist; nothing of it is called.
namespace Unity.Collections.LowLevel.Unsafe
{
    public static class UnsafeUtility
    {
    }
}
