/*
 * Deactivates its GameObject on enable when the planet list reports the configured planet as
 * purchased.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class HideIfOwnPlanet : MonoBehaviour
    {
        [SerializeField] private PlanetList _planets;
        [SerializeField] private PlanetData _planet;
        private void OnEnable()
        {
            if (_planets.GetIsPlanetPurchased(_planet))
                gameObject.SetActive(false);
        }
    }
}
