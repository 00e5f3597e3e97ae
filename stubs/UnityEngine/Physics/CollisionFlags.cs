// Stand-in for UnityEngine.CollisionFlags (Unity engine): where a CharacterController.Move was blocked.
namespace UnityEngine
{
    [System.Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }
}
