// Stand-in for UnityEngine.ReflectionProbe (Unity engine): counts its render requests; renders nothing.
namespace UnityEngine
{
    public class ReflectionProbe : Behaviour
    {
        private int _renderCount;

        /// <summary>
        /// The id returned here is just the call count (1, 2, ...), while Unity's id is for
        /// checking when that render has finished.
        /// </summary>
        public int RenderProbe()
        {
            _renderCount++;
            return _renderCount;
        }
    }
}
