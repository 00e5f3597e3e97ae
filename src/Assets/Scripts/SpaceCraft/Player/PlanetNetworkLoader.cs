/*
 * Chooses and loads the session's planet over the network. On the server, Start records the
 * indices of purchased planets in a synced list and resolves the saved planet id to an index. It
 * then stores that index in a synced variable and loads the planet, or disconnects when the id is
 * unknown. Clients load the synced index when they spawn.
 */
using System;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class PlanetNetworkLoader : NetworkBehaviour
    {
        public static PlanetNetworkLoader Instance;

        private readonly NetworkVariable<short> _planetIndex = new();
        private readonly NetworkList<short> _availablePlanets = new();
        
        private void Start()
        {
            Instance = this;
            if (IsServer)
            {
                var planetLoader = Managers.GetManager<PlanetLoader>();
                var planetList = planetLoader.planetList;

                var planetDatas = planetList.GetPlanetList(true);     
                short i = 0;
                // Indices follow GetPlanetList(true) order, so with planets A, B and C where A and
                // C are purchased, the list holds 0 and 2.
                foreach (var planetData in planetDatas)
                {
                    if(planetList.GetIsPlanetPurchased(planetData))
                        _availablePlanets.Add(i);
                    i++;
                }
                
                var idInt = planetList.GetPlanetIndex(Managers.GetManager<SavedDataHandler>().GetSavedDataJsonableGameState().planetId);            
                if (idInt >= 0)
                {
                    _planetIndex.Value = (short)idInt;
                    planetLoader.LoadPlanet(idInt);
                }
                else
                {
                    Managers.GetManager<SessionController>().ClientDisconnected(true);
                }
            }
        }

        public override void OnNetworkSpawn()
        {
            if (!IsServer)
            {
                Managers.GetManager<PlanetLoader>().LoadPlanet(_planetIndex.Value);
            }
        }

        /// <summary>
        /// Finds the position of planetId in the same ordered list and checks it against the
        /// purchased indices; an unknown id returns false.
        /// </summary>
        public bool IsPlanetAvailable(string planetId)
        {
            var planetDatas = Managers.GetManager<PlanetLoader>().planetList.GetPlanetList(true);
            short i = 0;
            foreach (var planetData in planetDatas)
            {
                if (string.CompareOrdinal(planetData.id, planetId) == 0)
                    return _availablePlanets.Contains(i);
                i++;
            }
            return false;
        }
        
        public override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }
    }
}
