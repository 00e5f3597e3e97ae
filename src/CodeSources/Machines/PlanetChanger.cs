using UnityEngine;

namespace SpaceCraft
{
    // A planet model whose colours follow the terraformation: from barren to terraformed as the value grows.
    public class PlanetChanger : MonoBehaviour
    {
        public Renderer planetRenderer;
        public string colorPropertyName = "_BaseColor";
        public Color colorBarren = new Color(0.55f, 0.3f, 0.2f, 1f);
        public Color colorTerraformed = new Color(0.2f, 0.45f, 0.8f, 1f);
        [Tooltip("Terraformation value at which the planet has its terraformed colours")]
        public float terraformationValueFullyChanged = 1000000000f;

        private Material _material;

        // Gives the planet its own material, so that changing its colours changes no other object.
        public void Init()
        {
            if (planetRenderer == null)
            {
                planetRenderer = GetComponentInChildren<Renderer>();
            }
            if (planetRenderer != null && planetRenderer.sharedMaterial != null && _material == null)
            {
                _material = new Material(planetRenderer.sharedMaterial);
                planetRenderer.sharedMaterial = _material;
            }
        }

        public void SetColors(float terraformationValue)
        {
            if (_material == null)
            {
                return;
            }
            float progress = Mathf.InverseLerp(0f, terraformationValueFullyChanged, terraformationValue);
            _material.SetColor(colorPropertyName, Color.Lerp(colorBarren, colorTerraformed, progress));
        }
    }
}
