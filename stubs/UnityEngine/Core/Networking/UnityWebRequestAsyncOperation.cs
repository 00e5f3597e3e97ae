// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation (Unity engine): the (already failed) operation of a web request.
namespace UnityEngine.Networking
{
    /// <summary>
    /// No webRequest property here, unlike Unity's.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }
}
