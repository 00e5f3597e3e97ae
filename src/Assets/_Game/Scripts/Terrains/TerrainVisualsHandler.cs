/*
 * Keeps per-layer terrain appearance in a NetworkList that the server writes and clients read:
 * base and custom colors, their lerps, and the starting smoothness and metallic. Every machine
 * gathers the TerrainLayer assets used by the scene's terrains, so it can apply list entries to
 * them by name. On the server, init fills the list, applies colors loaded from storage and starts
 * the TerrainMossUpdater, whose changes come back through UpdateTerrainLayer. Those changes are
 * assigned into list elements, which reach clients, and the clients' OnListChanged handler applies
 * them to their own layer assets. SetTerrainWetness changes smoothness and metallic on the shared
 * layer assets, and ResetTerrainValues restores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SpaceCraft
{
    public class TerrainVisualsHandler : NetworkBehaviour
    {
        /// <summary>
        /// Holds TerrainLayerData structs by value. Anything read from the list is a copy and must
        /// be written back with UpdateTerrainLayerList to change the list.
        /// </summary>
        private NetworkList<TerrainLayerData> _terrainLayerDatas;
        public TerrainMossUpdater terrainMossUpdater;

        private List<TerrainLayer> _allLayers;
        /// <summary>
        /// The last lerp value applied by SetTerrainWetness, used to skip small changes.
        /// </summary>
        private float _previousLerpValue = 0;
        private List<JsonableTerrainLayer> _jsonableTerrainLayers;

        private void Awake()
        {
            // Built in Awake, before spawning, so the list exists when Netcode synchronizes it.
            _terrainLayerDatas = new NetworkList<TerrainLayerData>();
        }

        public override void OnNetworkSpawn()
        {
            Debug.Log("TerrainVisualsHandler: Network Spawn!");
            // The server does not init here; it calls InitTerrainVisualsHandler with its planet
            // data.
            if (!IsServer)
            {
                _terrainLayerDatas.OnListChanged += (change) =>
                {
                    // Only element replacements are handled. The entries present at spawn are
                    // applied by the loop at the end of init.
                    if (change.Type == NetworkListEvent<TerrainLayerData>.EventType.Value)
                    {
                        // WARNING
                        // the changed value is not with the last index for some reason.
                        // tried to use change.Index, did not work
                        // after 100+ server launch, the index always different
                        // And even change.Index is not equal to _terrainLayerDatas.Count-1
                        
                        // Seems to have fixed the index issue by having only one layer to update
                        // Hope to be wright here.
                        var newValue = _terrainLayerDatas[^1];
                        UpdateTerrainLayer(newValue);
                    }
                };
                // Client init reads the list as it stands at spawn and applies each entry to the
                // local layer assets.
                InitTerrainVisualsHandler();
            }
        }

        /// <summary>
        /// Depending on the context, this method has a lot of
        /// roles.
        /// - Called on all connected machines is the local list of layers 
        /// to update with store value.
        /// - Also called on server to heavly be used to store the colors
        /// in a list on network.
        ///
        /// The list on network is the right list. But all machines do need
        /// a internal list of terrain layers to check changes against
        /// since the list on network does not have all TerrainLayers.
        /// </summary>
        public void InitTerrainVisualsHandler(PlanetData planetData = null)
        {
            // Returns early once any layer has been gathered, so a second call does nothing, even
            // one carrying planetData.
            if (_allLayers != null && _allLayers.Count > 0)
            {
                // Already inited
                return;
            }

            _allLayers = new List<TerrainLayer>();
            // Collects each distinct TerrainLayer asset across all terrains in the scene at this
            // moment.
            foreach (Terrain terrain in FindObjectsByType<Terrain>(FindObjectsSortMode.None))
            {
                TerrainLayer[] terrainLayers = terrain.terrainData.terrainLayers;
                foreach (TerrainLayer terrainLayer in terrainLayers)
                {
                    if (!_allLayers.Contains(terrainLayer))
                    {
                        _allLayers.Add(terrainLayer);
                    }
                }
            } 
            // Walks backward so that RemoveAt does not shift entries still to be checked.
            for(int i= _allLayers.Count-1;i>-1;i--)
            {
                if (_allLayers[i] == null)
                {
                    _allLayers.RemoveAt(i);
                }
            }
            if (IsServer)
            {
                // Creates one list entry per layer name. Two assets sharing a name share one
                // entry, which holds the first asset's smoothness and metallic.
                HashSet<string> layerNames = new HashSet<string>();
                
                foreach (TerrainLayer terrainLayer in _allLayers)
                {
                    if (!layerNames.Contains(terrainLayer.name))
                    {
                        layerNames.Add(terrainLayer.name);
                        _terrainLayerDatas.Add(
                            new TerrainLayerData(terrainLayer.name, terrainLayer.smoothness,
                                terrainLayer.metallic));
                    }
                }

                // On the server, planetData must not be null, because the moss updater started
                // from here reads from it.
                SetTerrainsColorsFromDb(planetData);
            }
            else
            {
                // Inited from network
                foreach (var terrainLayerData in _terrainLayerDatas)
                {
                    UpdateTerrainLayer(terrainLayerData);
                }
            }
        }

        // From [0,1] representing from dry to wet
        public void SetTerrainWetness(float lerpValue, float wetness)
        {
            // Non-positive wetness leaves the layers untouched and does not move
            // _previousLerpValue.
            if (wetness <= 0)
            {
                return;
            }
            // Example: if the threshold comes back as 0.025, a move from 0.40 to 0.41 is skipped
            // and a move from 0.40 to 0.45 is applied.
            float updateDistanceFromPreviousValue = Performances.ReduceFloatAccordingToLevel(0.025f,-30);
            // 0 means that it's the max planet values. Should
            // be apply everytime
            if (lerpValue != 0 && Mathf.Abs(lerpValue - _previousLerpValue) < updateDistanceFromPreviousValue)
            {
                // Do not update for trifling diffrences
                return;
            }
            
            if (_allLayers == null) return;
            foreach (TerrainLayer terrainLayer in _allLayers)
            {
                if (GetTerrainLayerDataByName(terrainLayer.name,out TerrainLayerData terrainLayerData))
                {
                    // Lerps from the entry's stored starting value toward wetness: lerpValue 0
                    // gives the starting value and 1 gives wetness. Example: smoothness 0.2,
                    // wetness 0.8 and lerp 0.5 give 0.5.
                    terrainLayer.smoothness = Mathf.Lerp(terrainLayerData.smoothness, wetness, lerpValue) ;
                    terrainLayer.metallic = Mathf.Lerp(terrainLayerData.metallic, wetness, lerpValue);   
                }
            }

            _previousLerpValue = lerpValue;
        }

        /// <summary>
        /// Applies the entry's colors to the first layer asset with its name, then stores the entry
        /// back in the list on the server only. On clients the write-back returns at once, so the
        /// change handler that calls this never writes to the list. _allLayers must already be
        /// gathered.
        /// </summary>
        public void UpdateTerrainLayer(TerrainLayerData layerData)
        {
            foreach (TerrainLayer terrainLayer in _allLayers)
            {
                if (layerData.EqualsName(terrainLayer.name))
                {
                    layerData.UpdateLayerColor(terrainLayer);
                    break;
                }
            }
            UpdateTerrainLayerList(layerData);
        }

        /// <summary>
        /// Loads saved values into the matching entry's copy and writes it back; names with no
        /// entry are ignored.
        /// </summary>
        private void SetTerrainLayerData(string layerName, Color colorBase, Color colorCustom, int colorBaseLerp,
            int colorCustomLerp)
        {
            if (GetTerrainLayerDataByName(layerName, out TerrainLayerData data))
            {
                data.SetColorBase(colorBase);
                data.SetColorCustom(colorCustom);
                data.SetColorBaseLerp(colorBaseLerp);
                data.SetColorCustomLerp(colorCustomLerp);
                UpdateTerrainLayerList(data);
            }
        }

        private void SetTerrainsColorsFromDb(PlanetData planetData)
        {
            // Saved colors are present only if StoreTerrainDataFromDb ran before init; otherwise
            // entries keep their defaults.
            if (_jsonableTerrainLayers != null)
            {
                foreach (JsonableTerrainLayer jsonableTerrainLayer in _jsonableTerrainLayers)
                {
                    SetTerrainLayerData(jsonableTerrainLayer.layerId,
                        DataTreatments.StringToColor(jsonableTerrainLayer.colorBase),
                        DataTreatments.StringToColor(jsonableTerrainLayer.colorCustom),
                        jsonableTerrainLayer.colorBaseLerp,
                        jsonableTerrainLayer.colorCustomLerp);
                }
            }

            // Applies every entry to every asset with its name, including assets that share a
            // name.
            foreach (TerrainLayer terrainLayer in _allLayers)
            {
                if (GetTerrainLayerDataByName(terrainLayer.name, out TerrainLayerData data))
                {
                    data.UpdateLayerColor(terrainLayer);
                }
            }
            
            // Moss starts only after the saved colors are in place, so it continues from the
            // stored lerps.
            terrainMossUpdater.StartMossUpdating(planetData);

        }

        /// <summary>
        /// Returns a copy; changes must go through UpdateTerrainLayer to be stored.
        /// </summary>
        public TerrainLayerData GetTerrainLayerData(int index)
        {
            return _terrainLayerDatas[index];
        }
        
        public int GetTerrainLayerDataCount()
        {
            return _terrainLayerDatas.Count;
        }

        /// <summary>
        /// Must be called before InitTerrainVisualsHandler on the server for the saved colors to be
        /// applied.
        /// </summary>
        public void StoreTerrainDataFromDb(List<JsonableTerrainLayer> _jsonableTerrainLayers)
        {
            this._jsonableTerrainLayers = _jsonableTerrainLayers;
        }

        public override void OnDestroy()
        {
            // Restores the shared layer assets before the component goes away.
            ResetTerrainValues();
            base.OnDestroy();
        }

        public void ResetTerrainValues()
        {
            if (_allLayers == null) return;
            foreach (TerrainLayer terrainLayer in _allLayers)
            {
                if (GetTerrainLayerDataByName(terrainLayer.name, out TerrainLayerData terrainLayerData))
                {
                    terrainLayer.smoothness = terrainLayerData.smoothness;
                    terrainLayer.metallic = terrainLayerData.metallic;
                    // White clears the tint that EndGameTerrainsColors writes into
                    // diffuseRemapMax.
                    terrainLayer.diffuseRemapMax = Color.white;
                }
            }
        }

        /// <summary>
        /// A linear search that returns the first entry matching by EqualsName. On a miss,
        /// layerData is default and the result is false.
        /// </summary>
        private bool GetTerrainLayerDataByName(string name, out TerrainLayerData layerData)
        {
            foreach (TerrainLayerData terrainLayerData in _terrainLayerDatas)
            {
                if (terrainLayerData.EqualsName(name))
                {
                    layerData = terrainLayerData;
                    return true;
                }
            }

            layerData = default;
            return false;
        }

        /// <summary>
        /// Runs on the server only, since only the server writes a NetworkList. Replaces the first
        /// entry that Equals reports equal to layerData; if none matches, nothing is added.
        /// </summary>
        private void UpdateTerrainLayerList(TerrainLayerData layerData)
        {
            if (!IsServer) return;
            for (int i = 0; i < _terrainLayerDatas.Count; i++)
            {
                TerrainLayerData other = _terrainLayerDatas[i];
                if (layerData.Equals(other))
                {
                    _terrainLayerDatas[i] = layerData;
                    return;
                }
            }
        }
        
        /// <summary>
        /// An editor-only tool while playing. It runs each entry through SetColorBaseLerp(0) and
        /// UpdateTerrainLayerList, then restores the layer assets.
        /// </summary>
        public void ResetTerrainsColorsToInitial()
        {
            if (!Application.isEditor) return;
            if (!Application.isPlaying) return;

            foreach (TerrainLayerData layerData in _terrainLayerDatas)
            {
                layerData.SetColorBaseLerp(0);
                UpdateTerrainLayerList(layerData);
            }

            ResetTerrainValues();
        }
        
        /// <summary>
        /// An editor-only tool while playing. It gives each entry a random moss color at lerp 100,
        /// stores it, and sets that color as diffuseRemapMax on the first asset with the entry's
        /// name.
        /// </summary>
        public void EndGameTerrainsColors()
        {
            if (!Application.isEditor) return;
            if (!Application.isPlaying) return;

            foreach (TerrainLayerData layerData in _terrainLayerDatas)
            {
                List<Color> mossPotentialColors = Managers.GetManager<PlanetLoader>().GetPlanetData().GetMossPotentialColors();
                Color colorBase = mossPotentialColors[Random.Range(0,mossPotentialColors.Count)];
                layerData.SetColorBase(colorBase);
                layerData.SetColorBaseLerp(100);
                UpdateTerrainLayerList(layerData);
                foreach (TerrainLayer layer in _allLayers)
                {
                    if (layerData.EqualsName(layer.name))
                    {
                        layer.diffuseRemapMax = colorBase;
                        break;
                    }
                }
            }
        }
    }
}
