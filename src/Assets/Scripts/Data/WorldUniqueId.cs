/*
 * Holds a serialized integer id for a scene object, and ChangeWorldObjectIdLive overwrites it at
 * runtime.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class WorldUniqueId : MonoBehaviour
    {
        [SerializeField] int worldUniqueId;

        public int GetWorldUniqueId()
        {
            return worldUniqueId;
        }

        public void ChangeWorldObjectIdLive(int _worldUniqueId)
        {
            worldUniqueId = _worldUniqueId;
        }
    }



}
