using UnityEngine;

namespace SpaceCraft
{
    // A sphere showing the range of a machine: scaled to the range, shown on demand.
    public class RangeViewer : MonoBehaviour
    {
        // range: radius in metres (the object is a sphere of diameter 1 at scale 1).
        public void SetRange(float range)
        {
            transform.localScale = Vector3.one * (range * 2f);
        }

        public void SetDisplayStatus(bool display)
        {
            gameObject.SetActive(display);
        }
    }
}
