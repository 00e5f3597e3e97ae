// Stand-in for UnityEngine.CursorLockMode (Unity engine): how the mouse cursor is held.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        /// <summary>
        /// Unity also has Confined (2); this stub does not.
        /// </summary>
        Locked = 1
    }
}
