// Stand-in for UnityEngine.UI.RawImage (Unity uGUI): holds the part of its texture shown, draws nothing.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        [SerializeField] private Rect _uvRect = new Rect(0f, 0f, 1f, 1f);

        public Rect uvRect
        {
            get { return _uvRect; }
            set { _uvRect = value; }
        }
    }
}
