// Stand-in for UnityEngine.Cursor (Unity engine): the mouse cursor's lock and visibility, held for the game and tests to read.
namespace UnityEngine
{
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static bool visible { get; set; } = true;
    }
}
