/*
 * Tints terrain layers with moss colors step by step as a world unit value climbs from one
 * terraform stage's start to the next stage's start. StartMossUpdating records the moss layers and
 * the color palette, then launches a coroutine. On each tick the coroutine picks one layer: a
 * layer already part-way (base lerp between 0 and 100), or else a random untouched moss layer that
 * gets a random palette color. The world-value band for that layer becomes a lerp percentage,
 * which goes to the TerrainVisualsHandler to apply and store. The loop ends once as many handler
 * entries sit at 100 or more as there are moss layers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace SpaceCraft
{
    public class TerrainMossUpdater : MonoBehaviour
    {
        [Tooltip(" Moss layers will be updated every x second")]
        public float updateEvery = 5f;
        public TerrainVisualsHandler terrainVisualsHandler;
        public TerraformStage startMossTerraStage;
        public TerraformStage endMossTerraStage;
        /// <summary>
        /// Moss candidates are matched to the handler's entries by name only; the stored
        /// TerrainLayer itself is never read.
        /// </summary>
        private List<(string layerName, TerrainLayer terrainLayer)> layersToMoss = new List<(string, TerrainLayer)>();
        private List<Color> mossPotentialColors = new List<Color>();
        private WorldUnitsHandler worldUnitsHandler;

        /// <summary>
        /// Expects a non-null planetData whose palette has at least one color, because each newly
        /// started layer indexes the palette at random. A second call appends the layers again and
        /// starts another loop.
        /// </summary>
        public void StartMossUpdating(PlanetData planetData)
        {
            foreach (TerrainLayer terrainLayer in planetData.GetTerrainLayersToMoss())
            {
                layersToMoss.Add((terrainLayer.name, terrainLayer));
            }
            mossPotentialColors = planetData.GetMossPotentialColors();
            if (Application.isEditor)
            {
                // In the editor the inspector value is overridden with half a second.
                updateEvery = 0.5f;
            }
            StartCoroutine(UpdateMoss());
        }

        /// <summary>
        /// Every (value) seconds, update a layer until (value) has been fully applied 
        /// on moss layers.
        /// </summary>
        IEnumerator UpdateMoss()
        {
            while (true)
            {
                // Check if inits
                if (worldUnitsHandler == null)
                {
                    worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                }

                // Recomputed on every pass, so a change to updateEvery applies from the next tick.
                float upadteEveryPerf = Performances.ReduceFloatAccordingToLevel(updateEvery, -30);

                // If all inits, do the moss updating logic
                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited() &&
                    worldUnitsHandler.IsWorldValuesAreBetweenStages(startMossTerraStage))
                {
                    int layersToMossCount = layersToMoss.Count;
                    // Counts handler entries at or above 100 across the whole list, not only moss
                    // layers. With no moss layers the test is 0 >= 0, and the loop stops on its
                    // first ready pass.
                    int numberOfLayerAtMax = GetNumberOfLayerAtMax();
                    if (numberOfLayerAtMax >= layersToMossCount)
                    {
                        // Max moss reached, stop it !
                        StopAllCoroutines();
                    }
                    else
                    {
                        int layersUpdatedThisTurn = 0;
                        // A layer already in progress is continued before any new layer is
                        // started.
                        TerrainLayerData? layerData1 = GetLayerDataNotAZeroAOrHundred();
                        TerrainLayerData? layerData = layerData1 ??
                                                      GetRandomLayerToMossLayerData();
                        // Both lookups can come back null, when no entry is mid-way and 200 random
                        // draws all missed; nothing changes on that tick.
                        if (layerData is { } terrainLayerData)
                        {
                            if (layerData1 is null)
                            {
                                // If it's a new layer, give a new color
                                terrainLayerData.SetColorBase(mossPotentialColors[Random.Range(0,mossPotentialColors.Count)]);
                                // A newly started layer is not yet counted in numberOfLayerAtMax,
                                // so this shifts its band one slice up.
                                layersUpdatedThisTurn++;
                            }
                            
                            float stageStartValue = startMossTerraStage.GetStageStartValue();
                            // Each moss layer gets an equal slice of the stage range. Example:
                            // stage starts of 100 and 500 with 4 layers give slices of 100. With
                            // one layer at max and one in progress, the band is 200..300, and a
                            // world value of 250 gives InverseLerp 0.5, which is 50 percent.
                            float valueForEachLayer = (endMossTerraStage.GetStageStartValue() - stageStartValue) /
                                                      layersToMossCount;
                            float worldValue = worldUnitsHandler.GetUnit(endMossTerraStage.GetWorldUnitType()).GetValue();
                            float layerBandMin = stageStartValue + valueForEachLayer * (numberOfLayerAtMax + layersUpdatedThisTurn);
                            float layerBandMax = stageStartValue + valueForEachLayer * (numberOfLayerAtMax + 1 + layersUpdatedThisTurn);
                            float colorPercent = Mathf.InverseLerp(layerBandMin, layerBandMax, worldValue) * 100f;
                            // InverseLerp clamps to 0..1, so the stored lerp runs from 1 to 101.
                            // The +1 keeps a just-started layer above 0, so the in-progress lookup
                            // finds it on the next tick. Reaching the top of the band gives 101,
                            // which GetNumberOfLayerAtMax counts as maxed.
                            int colorPercentInt = 1+Mathf.RoundToInt(colorPercent);
                            terrainLayerData.SetColorBaseLerp(colorPercentInt);
                            // terrainLayerData is a value copy, so the new color and lerp reach
                            // the shared list only through this call.
                            terrainVisualsHandler.UpdateTerrainLayer(terrainLayerData);
                        }
                    }
                }

                yield return new WaitForSeconds(upadteEveryPerf);
            }
        }

        /// <summary>
        /// Scans the handler's entries in index order and returns the first one whose base lerp is
        /// strictly between 0 and 100. Entries at 0 (untouched) and at 100 or more (done) are
        /// passed over.
        /// </summary>
        private TerrainLayerData? GetLayerDataNotAZeroAOrHundred()
        {
            for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
            {
                TerrainLayerData terrainLayerData = terrainVisualsHandler.GetTerrainLayerData(i);
                if (terrainLayerData.GetColorBaseLerp() > 0 && terrainLayerData.GetColorBaseLerp() < 100)
                {
                    return terrainLayerData;
                }
            }

            return null;
        }

        private int GetNumberOfLayerAtMax()
        {
            int numberOfElementAtMax = 0;
            for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
            {
                if (terrainVisualsHandler.GetTerrainLayerData(i).GetColorBaseLerp() >= 100)
                {
                    numberOfElementAtMax++;
                }
            }

            return numberOfElementAtMax;
        }

        /// <summary>
        /// Draws a random moss layer name up to 200 times and returns the first handler entry with
        /// that name and a lerp of exactly 0. A null result only means that 200 draws missed, not
        /// that no untouched layer remains. layersToMoss must not be empty; UpdateMoss stops before
        /// reaching this call when it is.
        /// </summary>
        private TerrainLayerData? GetRandomLayerToMossLayerData()
        {
            int maximumTry = 200;
            for (int tryN = 0; tryN < maximumTry; tryN++)
            {
                (string layerName, TerrainLayer _) = layersToMoss[Random.Range(0, layersToMoss.Count)];
                for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
                {
                    TerrainLayerData terrainLayerData = terrainVisualsHandler.GetTerrainLayerData(i);
                    if (terrainLayerData.EqualsName(layerName) && terrainLayerData.GetColorBaseLerp() == 0)
                    {
                        return terrainLayerData;
                    }
                }
            }

            return null;
        }
    }
}
