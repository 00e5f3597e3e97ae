/*
 * Swaps a scene object for an instance of its mapped replacement group, passing its world id to
 * the new object.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace SpaceCraft
{
    public class WorldRandomizerWorldObjectFromScene : MonoBehaviour
    {
        private WorldRandomizer worldRandomizer;

        public void SetWorldRandomizer(WorldRandomizer _worldRandomizer)
        {
            worldRandomizer = _worldRandomizer;
        }

        public bool ReplaceWorldObjectFromScene(WorldObjectFromScene _worldObjectFromScene)
        {
            var groupReplacement = worldRandomizer.GetReplacementForGroup(_worldObjectFromScene.GetGroupData());

            // Returns false, leaving the object as it is, when there is no mapping or the mapping
            // points to the same group.
            if (groupReplacement == null) return false;
            if (_worldObjectFromScene.GetGroupData() == groupReplacement) return false;
            
            if (groupReplacement != null)
            {
                // The new object goes under the same parent and takes the original's position and
                // scale, but not its rotation.
                GameObject obj = Instantiate(groupReplacement.associatedGameObject, _worldObjectFromScene.transform.parent);
                obj.transform.position = _worldObjectFromScene.gameObject.transform.position;
                obj.transform.localScale = _worldObjectFromScene.gameObject.transform.localScale;

                int worldUniqueId = _worldObjectFromScene.gameObject.GetComponent<WorldUniqueId>().GetWorldUniqueId();

                // The world unique id moves to the new object, and the new object is flagged so it
                // is not randomized again.
                obj.GetComponent<WorldUniqueId>().ChangeWorldObjectIdLive(worldUniqueId);
                obj.GetComponent<WorldObjectFromScene>().SetDoNotRandomize();
                
                // The original is destroyed after a random delay between 0 and 0.25 seconds.
                Destroy(_worldObjectFromScene.gameObject, Random.Range(0,0.25f));
                
                return true;
            }
            return false;
        }
    }
}
