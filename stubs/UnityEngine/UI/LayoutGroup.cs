// Stand-in for UnityEngine.UI.LayoutGroup (Unity uGUI): the base of the layout groups; holds settings, lays nothing out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] private TextAnchor _childAlignment = TextAnchor.UpperLeft;

        public TextAnchor childAlignment
        {
            get { return _childAlignment; }
            set { _childAlignment = value; }
        }
    }
}
