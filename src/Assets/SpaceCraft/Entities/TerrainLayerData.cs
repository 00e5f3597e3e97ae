/*
 * Describes one terrain layer's look — name, smoothness, metallic, and base and custom tints with
 * 0 to 100 blend amounts — as a fixed-size struct that Netcode serialises by raw memory copy. The
 * setters and getters treat an all-zero colour as white, so default or unset tints are reported as
 * white. Identity is the name only.
 */
using System;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public struct TerrainLayerData : IEquatable<TerrainLayerData>, INetworkSerializeByMemcpy
    {
        /// <summary>
        /// A fixed-size string is needed because memcpy serialisation allows no managed references.
        /// </summary>
        public FixedString128Bytes name;
        public float smoothness;
        public float metallic;

        public Color colorBase;
        public Color colorCustom;

        public int colorBaseLerp;
        public int colorCustomLerp;
        /// <summary>
        /// Tints are left at default (all-zero), which the getters report as white until they are
        /// set.
        /// </summary>
        public TerrainLayerData(string name, float smoothness, float metallic)
        {
            this.name = name;
            this.smoothness = smoothness;
            this.metallic = metallic;

            colorBase = default;
            colorCustom = default;
            colorBaseLerp = 0;
            colorCustomLerp = 0;
        }

        public void SetColorBase(Color colorBase)
        {
            this.colorBase = colorBase == new Color(0, 0, 0, 0) ? Color.white : colorBase;
        }

        public void SetColorCustom(Color colorCustom)
        {
            this.colorCustom = colorCustom == new Color(0, 0, 0, 0) ? Color.white : colorCustom;
        }

        public void SetColorBaseLerp(int colorLerp)
        {
            colorBaseLerp = colorLerp;
        }
        public void SetColorCustomLerp(int colorLerp)
        {
            colorCustomLerp = colorLerp;
        }

        /// <summary>
        /// The base tint blends from white by colorBaseLerp percent, e.g. 50 gives halfway; the
        /// custom tint then blends on top, but only if it is not white.
        /// </summary>
        public void UpdateLayerColor(TerrainLayer layer)
        {
            layer.diffuseRemapMax = Color.Lerp(Color.white, colorBase, colorBaseLerp / 100f);
            if (colorCustom != Color.white)
            {
                layer.diffuseRemapMax = Color.Lerp(layer.diffuseRemapMax, colorCustom, colorCustomLerp / 100f);
            }
        }

        public Color GetColorBase()
        {
            return colorBase == new Color(0, 0, 0, 0) ? Color.white : colorBase;
        }

        public Color GetColorCustom()
        {
            return colorCustom == new Color(0, 0, 0, 0) ? Color.white : colorCustom;
        }

        public int GetColorBaseLerp()
        {
            return colorBaseLerp;
        }

        public int GetColorCustomLerp()
        {
            return colorCustomLerp;
        }

        public string GetName()
        {
            return name.ToString();
        }

        /// <summary>
        /// Two layers are equal when their names match, whatever their colours or material values.
        /// </summary>
        public bool Equals(TerrainLayerData other)
        {
            return name.Equals(other.name);
        }

        public bool EqualsName(string nameToCompare)
        {
            return name.Equals(nameToCompare);
        }
    }
}
