/*
 * Places the object on the terrain at start, and again through UpdateConditions whenever it has
 * moved more than 1.5 units since the last placement. It casts down from 50 units above its
 * position over 200 units; if the first hit is not a Terrain, the object is destroyed.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class VegetationTree : MonoBehaviour
    {
        private const float insideGroundValue = 0.1f;
        private void Start()
        {
            StickToTerrain();
        }

        private void StickToTerrain()
        {
            // The object's own collider is turned off during the cast so that the ray cannot stop
            // on it.
            if (GetComponent<Collider>() != null) 
            {
                GetComponent<Collider>().enabled = false;
            }
            Vector3 rayPos = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y+50, gameObject.transform.position.z);
            Vector3 dir = Vector3.up * -1;
            Ray ray = new Ray(rayPos, dir);
            int objectsLayerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);

            // On a miss the position is left as it is, but it is still recorded below.
            if (Physics.Raycast(ray, out RaycastHit hit, 200, objectsLayerMask))
            {
                if (hit.collider.gameObject.GetComponent<Terrain>() == null)
                {
                    Destroy(gameObject);
                    return;
                }
                // The object is set 0.1 units below the terrain surface.
                gameObject.transform.position = new Vector3(hit.point.x, hit.point.y - insideGroundValue, hit.point.z);
            }
            
            if (GetComponent<Collider>() != null) 
            {
                GetComponent<Collider>().enabled = true;
            }
            // UpdateConditions measures movement from here. For example, moving 2 units exceeds
            // 1.5 and triggers another placement.
            previousCheckPosition = gameObject.transform.position;
        }

        private const float distanceDiffToRefreshConditions = 1.5f;
        private Vector3 previousCheckPosition;

        public void UpdateConditions()
        {
            if (Vector3.Distance(gameObject.transform.position, previousCheckPosition) > distanceDiffToRefreshConditions)
            {
                StickToTerrain();
            }
        }
    }
}
