/*
 * Shows a RangeViewer of the given range while the object is hovered, and keeps it visible from
 * the start on a construction ghost.
 */
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Class that trigger a display of a range
    /// </summary>
    public class ActionnableShowRange : Actionnable
    {

        //===============================  VARIABLES =======================
        public float range;

        public RangeViewer rangeViewer;

        //===============================  METHODS =========================

        private void Start()
        {
            //range viewer
            rangeViewer.SetRange(range);
            rangeViewer.SetDisplayStatus(false);
            // A ConstructibleGhost in the parents shows the range from the start; OnHoverOut still
            // hides it afterward.
            if (GetComponentInParent<ConstructibleGhost>() != null)
            {
                rangeViewer.SetDisplayStatus(true);
            }
        }

        public override void OnHover()
        {
            rangeViewer.SetDisplayStatus(true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            rangeViewer.SetDisplayStatus(false);
            base.OnHoverOut();
        }


    }
}
