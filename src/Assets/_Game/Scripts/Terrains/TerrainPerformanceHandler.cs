/*
 * Tunes how terrains render for the local player. It can disable terrains outside the player's
 * camera frustum, raise heightmap pixel error on terrains far from the player, and switch trees
 * and foliage, instanced drawing and shadow mode on every terrain at once.
 * InitTerrainsPerformancesHandler gathers the terrains, caches their centers in a list kept
 * index-aligned with them, and starts two polling coroutines that act only while their flags are
 * set. The player and camera are filled in later, because the local player can start after init.
 * Each toggle reads the first terrain's setting and writes the opposite to all terrains.
 */
using UnityEngine;
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace SpaceCraft
{
    public class TerrainPerformanceHandler : MonoBehaviour
    {
        /// <summary>
        /// Base heightmap pixel error: near terrains get this value, far terrains a multiple of it.
        /// </summary>
        public int pixelError;
        public float frustrumUpdateInterval;
        public float pixelErrorUpdateInterval;
        public bool frustrumActivated;
        public bool pixelErrorUpdateActivated;
        public bool drawInstancedActivated;
        
        /// <summary>
        /// Inspector mirrors of the live state, written after each toggle.
        /// </summary>
        public bool visuDrawTreesAndFoliage;
        public ShadowCastingMode visuDhadowCastingMode;
        
        private Camera _playerCamera;
        private List<Terrain> _allTerrains;
        /// <summary>
        /// Runs parallel to _allTerrains: index i holds the world center of terrain i. It is
        /// computed once at init, so a terrain moved later is not reflected. Entries must be
        /// removed from both lists together.
        /// </summary>
        private List<Vector3> _allTerrainsCenterPosition = new ();
        private PlayerMainController _player;
        private WindowsHandler _windowsHandler;
        /// <summary>
        /// Reused buffer for the six camera frustum planes, filled by CalculateFrustumPlanes.
        /// </summary>
        private Plane[] _frustrum = new Plane[6];
        
        public void InitTerrainsPerformancesHandler()
        {
            // Captures only the terrains that exist at this call; terrains created later are never
            // managed.
            _allTerrains = new List<Terrain>(FindObjectsByType<Terrain>(FindObjectsSortMode.None));
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(
                () =>
                {
                    _player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                });
            _windowsHandler = Managers.GetManager<WindowsHandler>();
            foreach (Terrain terrain in _allTerrains)
            {
                // terrainData.bounds is local to the terrain, so the transform position is added
                // to get a world-space center.
                Bounds terrainBounds = new Bounds(
                    terrain.terrainData.bounds.center + terrain.transform.position,
                    terrain.terrainData.bounds.size);
                _allTerrainsCenterPosition.Add(terrainBounds.center);
            }
            
            // Each coroutine runs its first pass inside StartCoroutine, before the defaults below
            // are assigned, so that first pass sees the inspector flag values.
            StartCoroutine(UpdateFrustrum());
            StartCoroutine(UpdatePixelError());

            // Defaults are frustum culling off, distance-based pixel error on, trees and foliage
            // hidden, and single-sided shadows.
            frustrumActivated = false;
            pixelErrorUpdateActivated = true;
            SetDrawTreesAndFoliage(false);
            SetShadowCastingMode(ShadowCastingMode.On);
        }

        /// <summary>
        /// Flips each setting from its current state rather than forcing all of them on or off.
        /// </summary>
        public void ToogleAllPerfs()
        {
            ToggleFrustrum();
            ToggleDrawTreesAndFoliage();
            ToggleShadowCastingMode();
            TogglePixelOnFarAway();
        }
        
        public void ToggleDrawTreesAndFoliage()
        {
            if (!Application.isPlaying) return;
            // Needs at least one terrain, whose value stands for all of them.
            SetDrawTreesAndFoliage(!_allTerrains[0].drawTreesAndFoliage);
            this.visuDrawTreesAndFoliage = _allTerrains[0].drawTreesAndFoliage;
        }
        
        private void SetDrawTreesAndFoliage(bool onOrOff)
        {
            foreach (Terrain terrain in _allTerrains)
            {
                terrain.drawTreesAndFoliage = onOrOff;
            }
        }

        public void ToggleDrawInstanced()
        {
            if (!Application.isPlaying) return;
            SetDrawInstanced(!_allTerrains[0].drawInstanced);
            drawInstancedActivated = _allTerrains[0].drawInstanced;
        }
        
        private void SetDrawInstanced(bool onOrOff)
        {
            foreach (Terrain terrain in _allTerrains)
            {
                terrain.drawInstanced = onOrOff;
            }
        }
        
        public void ToggleShadowCastingMode()
        {
            if (!Application.isPlaying) return;
            // Alternates between On and TwoSided; any other mode on the first terrain also leads
            // to On.
            var shadowCastingMode = _allTerrains[0].shadowCastingMode == ShadowCastingMode.On
                ? ShadowCastingMode.TwoSided
                : ShadowCastingMode.On;
            SetShadowCastingMode(shadowCastingMode);
            visuDhadowCastingMode = _allTerrains[0].shadowCastingMode;

        }
        
        private void SetShadowCastingMode(ShadowCastingMode shadowCastingMode)
        {
            foreach (Terrain terrain in _allTerrains)
            {
                terrain.shadowCastingMode = shadowCastingMode;
            }
        }

        IEnumerator UpdateFrustrum()
        {
            // The interval is fixed when the coroutine starts, so later changes to
            // frustrumUpdateInterval are not picked up.
            WaitForSeconds wait = new WaitForSeconds(Performances.ReduceFloatAccordingToLevel(frustrumUpdateInterval,-40));
            
            // Ref: https://forum.unity.com/threads/performance-getcomponentsinchildren-getcomponent-other-garbage.304205/#post-5121166
            while (true)
            {
                if (frustrumActivated)
                {
                    HideTerrainIfNotOnCam();   
                }
                yield return wait;
            }
        }
        
        private void ToggleFrustrum()
        {
            SetFrustrumState(!frustrumActivated);
        }

        /// <summary>
        /// Turning culling off re-enables every terrain, so none stays hidden from the last check.
        /// </summary>
        public void SetFrustrumState(bool onOrOff)
        {
            frustrumActivated = onOrOff;
            if (!frustrumActivated)
            {
                foreach (Terrain terrain in _allTerrains)
                {
                    SetTerrainOnOff(terrain, true);
                }
            }
        }
        
        private void HideTerrainIfNotOnCam()
        {
            // No culling runs while a UI window is open, so terrains keep their last on/off state.
            if (_windowsHandler.GetHasUiOpen()) return;
            
            if (_playerCamera == null && _player != null)
            {
                _playerCamera = _player.gameObject.GetComponentInChildren<Camera>();
            }

            if (_playerCamera != null)
            {
                foreach (Terrain terrain in _allTerrains)
                {
                    // No camera on server
                    if (terrain != null && terrain.gameObject != null)
                    {
                        
                        // Builds world bounds from the transform corner plus half the terrain
                        // size, so the box covers the whole terrain.
                        Vector3 center = terrain.gameObject.transform.position + terrain.terrainData.size * 0.5f;
                        Vector3 size = terrain.terrainData.size;
                        Bounds terrainBounds = new Bounds(center, size);
                        // The planes are recomputed from the current camera on each pass.
                        GeometryUtility.CalculateFrustumPlanes(_playerCamera, _frustrum);
                        bool isTerrainInFrustrum = GeometryUtility.TestPlanesAABB(_frustrum, terrainBounds);
                        SetTerrainOnOff(terrain, isTerrainInFrustrum);   
                    }
                }
            }
        }
        
        /// <summary>
        /// Only the Terrain component is switched; its GameObject stays active.
        /// </summary>
        private void SetTerrainOnOff(Terrain terrain, bool onOrOff)
        {
            terrain.enabled = onOrOff;
        }
        
        IEnumerator UpdatePixelError()
        {
            // As in the frustum loop, the interval is fixed at coroutine start.
            WaitForSeconds wait = new WaitForSeconds(Performances.ReduceFloatAccordingToLevel(pixelErrorUpdateInterval,-33));
            
            while (true)
            {
                if (pixelErrorUpdateActivated)
                {
                    UpdatePixelOnFarAway();   
                }
                yield return wait;
            }
        }

        public void TogglePixelOnFarAway()
        {
            if (!Application.isPlaying) return;
            pixelErrorUpdateActivated = !pixelErrorUpdateActivated;
            // When turned off, every terrain returns to the base pixelError instead of keeping a
            // raised value.
            if (!pixelErrorUpdateActivated)
            {
                foreach (Terrain terrain in _allTerrains)
                {
                    terrain.heightmapPixelError = pixelError;
                }
            }
        }

        private void UpdatePixelOnFarAway()
        {
            if (_player == null || _player.gameObject == null)
            {
                return;
            }

            // A terrain whose cached center is more than 1000 units from the player gets a coarser
            // error.
            int dist1 = 1000;
            float factor1 = 1.5f;
            // factor1 is passed through Performances.ReduceFloatAccordingToLevel with -20 on every
            // pass.
            factor1 = Performances.ReduceFloatAccordingToLevel(factor1,-20);

            for (int i = 0; i < _allTerrains.Count; i++)
            {
                Terrain terrain = _allTerrains[i];
                // A destroyed terrain compares equal to null. It is removed from both parallel
                // lists at the same index, and i steps back so the element that slides into slot i
                // is not skipped.
                if (terrain == null)
                {
                    _allTerrains.RemoveAt(i);
                    _allTerrainsCenterPosition.RemoveAt(i);
                    i--;
                    continue;
                }
                
                float distance = Vector3.Distance(_allTerrainsCenterPosition[i],
                        _player.gameObject.transform.position);
                if (distance > dist1)
                {
                    // Example: pixelError 5 and a factor1 of 1.5 give 7.5 for a terrain whose
                    // center is 1200 units away, while a terrain at 800 units keeps 5.
                    terrain.heightmapPixelError = pixelError * factor1;
                }
                else
                {
                    terrain.heightmapPixelError = pixelError;
                }
            }
        }
    }
}
