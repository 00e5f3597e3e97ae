// Stand-in for UnityEngine.UI.ColorBlock (Unity uGUI): the tints of a selectable in its states.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color selectedColor { get; set; }
    }
}
