// Stand-in for UnityEngine.UI.Navigation (Unity uGUI): how a selectable hands the selection to its neighbours.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        /// <summary>
        /// Unity's Mode also has Horizontal = 1 and Vertical = 2; they are absent here.
        /// </summary>
        public enum Mode
        {
            None = 0,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }

        public Selectable selectOnUp { get; set; }

        public Selectable selectOnDown { get; set; }

        public Selectable selectOnLeft { get; set; }

        public Selectable selectOnRight { get; set; }
    }
}
