/*
 * Base class for flock members. A spawner passes in its FlockController through SetFlockController
 * before Start, and a member without one removes this component in Start.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class FlockChild : MonoBehaviour
    {
        [Tooltip("Flock group hatched")]
        public GroupData flockGroup;
        protected FlockController flockController;

        public void SetFlockController(FlockController _flockController)
        {
            flockController = _flockController;
        }

        protected void Start()
        {
            if (flockController == null)
            {
                Destroy(this);
                return;
            }
        }
        public Group GetFlockGroup()
        {
            return GroupsHandler.GetGroupViaId(flockGroup.id);
        }
        
        /// <summary>
        /// Takes a percentage. An argument of 10 passes about one call in ten, and values above 100
        /// always pass.
        /// </summary>
        protected bool RandomPercentChance(float _chanceOnAHundred)
        {
            return _chanceOnAHundred > UnityEngine.Random.Range(0, 100f);
        }
        
    }
}
