// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine): a timeline player; the game only imports its namespace.
namespace UnityEngine.Playables
{
    /// <summary>
    /// Empty here; Unity's has Play, Stop and playableAsset.
    /// </summary>
    public class PlayableDirector : Behaviour
    {
    }
}
