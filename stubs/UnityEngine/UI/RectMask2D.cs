// Stand-in for UnityEngine.UI.RectMask2D (Unity uGUI): a clipping mask; clips nothing, the game only turns it on and off.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class RectMask2D : UIBehaviour
    {
    }
}
