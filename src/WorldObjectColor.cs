/*
 * Applies the color held by the parent ColorProxy to lights, tagged mesh materials, UI images and
 * particle start colors, and reapplies it whenever the proxy reports a color change. On start, an
 * object whose color has alpha 0 receives the last color chosen by any instance, or defaultColor.
 * For constructibles the server applies it after a 0.75 second delay; otherwise the owner applies
 * it at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class WorldObjectColor : MonoBehaviour
    {
        public Color defaultColor;
        public string materialIdentifier = "WorldObjectColorize"; // Name that must be present in the materials to be updated

        public List<GameObject> gameObjectsToColor;

        public List<Light> lights;

        public List<Image> images;

        public List<ParticleSystem> particles;

        private ColorProxy _proxy;
        /// <summary>
        /// Static, so it is shared by all instances and a newly placed object reuses the most
        /// recently set color; alpha 0 means no color has been set yet.
        /// </summary>
        private static Color _lastColor;

        private void Start()
        {
            _proxy = GetComponentInParent<ColorProxy>();

            _proxy.OnColorUpdate += (color) => UpdateMachineColors();

            // Alpha 0 marks an uncolored object; objects that already have a color, or that belong
            // to neither path, only refresh their visuals.
            if (_proxy.IsServer && GetColor().a == 0 && GetComponentInParent<ConstructibleProxy>() != null)
            {
                Invoke(nameof(SetDefaultColor), 0.75f);
            }
            else if (_proxy.IsOwner && GetColor().a == 0)
            {
                SetColor(_lastColor.a > 0 ? _lastColor : defaultColor);
            }
            else
            {
                UpdateMachineColors();
            }
        }

        private void SetDefaultColor()
        {
            SetColor(_lastColor.a > 0 ? _lastColor : defaultColor);
        }

        public Color GetColor()
        {
            return _proxy.GetColor();
        }

        public void SetColor(Color color)
        {
            _lastColor = color;
            _proxy.SetColor(color);
        }

        private void UpdateMachineColors()
        {
            // One copied material is shared by every matching slot across all listed renderers, so
            // each call creates at most one new Material.
            Material finalMaterial = null;
            foreach (Light light in lights)
            {
                if (light == null) continue;
                light.color = GetColor();
            }

            foreach (GameObject gameObject in gameObjectsToColor)
            {
                MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
                // sharedMaterials returns an array copy, so slots are edited in this copy and the
                // whole array is assigned back afterward.
                Material[] materials = meshRenderer.sharedMaterials;
                for (int i = 0; i < meshRenderer.sharedMaterials.Length; i++)
                {
                    Material material = meshRenderer.sharedMaterials[i];

                    // Only materials whose name contains materialIdentifier are replaced; the
                    // others keep the original shared asset.
                    if (material.name.Contains(materialIdentifier))
                    {
                        if (finalMaterial == null) // avoid doing 2 instances when there are 2 materials
                        {
                            finalMaterial = new Material(material);
                        }
                        finalMaterial.SetColor("_BaseColor", GetColor());
                        finalMaterial.SetColor("_EmissionColor", GetColor());
                        materials[i] = finalMaterial;
                    }
                }
                meshRenderer.sharedMaterials = materials;
            }
            foreach (Image image in images)
            {
                if (image != null)
                {
                    image.color = GetColor();
                }
            }
            foreach (ParticleSystem particle in particles)
            {
                ParticleSystem.MainModule particleMainModule = particle.main;
                particleMainModule.startColor = GetColor();
            }
        }
    }
}
