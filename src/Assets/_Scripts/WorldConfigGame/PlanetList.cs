/*
 * Asset listing all planets and filtering them into those shown in the build and those the player
 * owns. Both filtered arrays are built on first request and cached. Because they are
 * non-serialized, they are not stored with the asset.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "PlanetList", menuName = "Planet Crafter/PlanetList", order = 0)]
    public class PlanetList : ScriptableObject
    {
        [SerializeField] private PlanetData[] _planets;
        [System.NonSerialized] private PlanetData[] _availablePlanetsInBuild;
        [System.NonSerialized] private PlanetData[] _purchasedPlanets;
        
        /// <summary>
        /// By default returns the owned planets, which are taken from every planet regardless of
        /// showInBuild. Passing true returns all planets shown in the build instead.
        /// </summary>
        public PlanetData[] GetPlanetList(bool allPlanets = false)
        {
            InitPlanetList();
            if (!allPlanets)
            {
                return _purchasedPlanets;
            }
            return _availablePlanetsInBuild;
        }
        
        public int GetPlanetIndex(string id)
        {
            // A null or empty id maps to index 0.
            if (string.IsNullOrEmpty(id))
            {
                return 0;
            }

            InitPlanetList();
            int index = 0;
            // The index counts positions within the build-visible array, not the owned array. A
            // planet that is not found, or not owned, yields -1.
            foreach (var planetData in _availablePlanetsInBuild)
            {
                if (string.CompareOrdinal(planetData.id, id) == 0 && GetIsPlanetPurchased(planetData))
                {
                    return index;
                }
                index++;
            }

            return -1;
        }

        private void InitPlanetList()
        {
            // An empty result is treated as not yet built, so the filter runs again on the next
            // call.
            if (_availablePlanetsInBuild == null || _availablePlanetsInBuild.Length == 0)
            {
                var availablePlanet = new List<PlanetData>();
                foreach (var planet in this._planets)
                {
                    if (planet.showInBuild)
                    {
                        availablePlanet.Add(planet);
                    }
                }
                _availablePlanetsInBuild = availablePlanet.ToArray();
            }
            
            if (_purchasedPlanets == null || _purchasedPlanets.Length == 0)
            {
                var purchasedPlanets = new List<PlanetData>();
                foreach (var planet in this._planets)
                {
                    if (GetIsPlanetPurchased(planet))
                    {
                        purchasedPlanets.Add(planet);
                    }
                }
                _purchasedPlanets = purchasedPlanets.ToArray();
            }
        }

        public bool GetIsPlanetPurchased(PlanetData planet)
        {
            // A steamAppId of 0 marks a base-game planet, which is always owned.
            if (planet.steamAppId == 0)
            {
                return true;
            }
            // Otherwise the planet is owned if Steam is initialized and reports the DLC installed,
            // or if GOG Galaxy reports the gogProductId DLC installed. The Galaxy check runs only
            // when the Steam check fails.
            return ((SteamManager.Initialized && SteamApps.BIsDlcInstalled(new AppId_t(planet.steamAppId))) || (Galaxy.Api.GalaxyInstance.Apps().IsDlcInstalled(planet.gogProductId)));
        }
    }
}
