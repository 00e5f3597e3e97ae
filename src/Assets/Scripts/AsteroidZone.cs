/*
 * Marks an object that requires a Collider with two inspector flags, isSpawnBow and
 * isAuthorizedPlace, and each getter returns its flag unchanged.
 */
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(Collider))]
    public class AsteroidZone : MonoBehaviour
    {
        [Tooltip("Spawn box is a place from where asteroids will spawn")]public bool isSpawnBow;
        [Tooltip("Authorized place is a place where the asteroids are allowed to land")]public bool isAuthorizedPlace;

        public bool GetIsSpawnBox()
        {
            return isSpawnBow;
        }

        public bool GetIsAuthorizedPlace()
        {
            return isAuthorizedPlace;
        }
    }
}
