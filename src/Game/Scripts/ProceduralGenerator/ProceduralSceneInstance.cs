using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class ProceduralSceneInstance : MonoBehaviour
    {
        [SerializeField] private int _difficultyLevel;

        /// <summary>
        /// Waits until world data is loaded, the handler exists and this object has a nonzero
        /// unique id. The load then uses this object's position and rotation, which also feed the
        /// instance seed.
        /// </summary>
        private IEnumerator Start()
        {
            // Will remain null if save does not exist yet
            while (WorldObjectsHandler.Instance == null || !WorldObjectsHandler.Instance.GetHasLoadedData() || ProceduralInstancesHandler.Instance == null || GetComponent<WorldObjectFromScene>().GetUniqueId() == 0)
            {
                yield return null; // wait until loading is finished for this WO
            }

            ProceduralInstancesHandler.Instance.LoadInstanceFromScene(GetComponent<WorldObjectAssociated>().GetWorldObject().GetId(), transform.position, transform.rotation, _difficultyLevel);
        }
    }
}
