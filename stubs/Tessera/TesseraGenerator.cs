// Stand-in for Tessera.TesseraGenerator (Tessera procedural generation asset): fills a grid of cells with tiles.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tessera
{
    /// <summary>
    /// Fills a box of cells, centred on the generator, with tiles picked from <see cref="tiles"/> by weight, using the
    /// seed given in the options. Tiles here carry no face/adjacency data, so each cell is picked on its own (no
    /// constraint solving). Generation succeeds when every cell got a tile; with cells to fill and no tile of positive
    /// weight it fails.
    /// </summary>
    public class TesseraGenerator : MonoBehaviour
    {
        public List<TileEntry> tiles = new List<TileEntry>();

        /// <summary>Number of cells along x, y and z (whole numbers; Tessera's own field is a Vector3Int).</summary>
        public Vector3 size = new Vector3(10f, 1f, 10f);

        public Vector3 cellSize = Vector3.one;

        public Coroutine StartGenerate(TesseraGenerateOptions options = null)
        {
            return StartCoroutine(GenerateRoutine(options ?? new TesseraGenerateOptions()));
        }

        /// <summary>Creates the tile of an instance under a parent, at the instance's local position and rotation.</summary>
        public static GameObject[] Instantiate(TesseraTileInstance instance, Transform parent)
        {
            GameObject go = UnityEngine.Object.Instantiate(instance.Tile.gameObject, parent);
            go.transform.localPosition = instance.LocalPosition;
            go.transform.localRotation = instance.LocalRotation;
            return new GameObject[] { go };
        }

        /// <summary>Removes what was generated: every child of the generator.</summary>
        public void Clear()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }

        private IEnumerator GenerateRoutine(TesseraGenerateOptions options)
        {
            int countX = Math.Max(0, Mathf.RoundToInt(size.x));
            int countY = Math.Max(0, Mathf.RoundToInt(size.y));
            int countZ = Math.Max(0, Mathf.RoundToInt(size.z));
            int total = countX * countY * countZ;

            System.Random random = new System.Random(options.seed);
            float totalWeight = 0f;
            foreach (TileEntry entry in tiles)
            {
                if (entry != null && entry.tile != null && entry.weight > 0f)
                {
                    totalWeight += entry.weight;
                }
            }

            List<TesseraTileInstance> instances = new List<TesseraTileInstance>(total);
            bool success = total == 0 || totalWeight > 0f;
            if (success)
            {
                Vector3 origin = new Vector3(
                    -countX * cellSize.x * 0.5f + cellSize.x * 0.5f,
                    -countY * cellSize.y * 0.5f + cellSize.y * 0.5f,
                    -countZ * cellSize.z * 0.5f + cellSize.z * 0.5f);
                for (int y = 0; y < countY; y++)
                {
                    for (int z = 0; z < countZ; z++)
                    {
                        for (int x = 0; x < countX; x++)
                        {
                            TesseraTile tile = PickTile(random, totalWeight);
                            Vector3 position = origin + new Vector3(x * cellSize.x, y * cellSize.y, z * cellSize.z);
                            instances.Add(new TesseraTileInstance(tile, position, Quaternion.identity));
                        }
                    }
                    options.progress?.Invoke("Generating", countY == 0 ? 1f : (float)(y + 1) / countY);
                    yield return null;
                }
            }

            options.progress?.Invoke("Done", 1f);
            options.onComplete?.Invoke(new TesseraCompletion
            {
                success = success,
                tileInstances = success ? instances : new List<TesseraTileInstance>()
            });
        }

        private TesseraTile PickTile(System.Random random, float totalWeight)
        {
            double pick = random.NextDouble() * totalWeight;
            TesseraTile last = null;
            foreach (TileEntry entry in tiles)
            {
                if (entry == null || entry.tile == null || entry.weight <= 0f)
                {
                    continue;
                }
                last = entry.tile;
                pick -= entry.weight;
                if (pick < 0d)
                {
                    return entry.tile;
                }
            }
            return last;
        }
    }
}
