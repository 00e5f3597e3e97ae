/*
 * Tests whether a bounding box lies at least partly inside viewCamera's view frustum.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerPerformances : MonoBehaviour
    {  
        public Camera viewCamera;

        public bool IsSeenByCamera(Bounds _bounds)
        {
            return GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(viewCamera), _bounds);
        }
    }
}
