/*
 * Pushes per-scene world mapping and terrain textures into a shared set of materials whenever a
 * scene loads. The first definition whose name matches the loaded scene exactly (ordinal
 * comparison) wins, and its world scale, world position and three textures are written into every
 * material in the list. Scenes loaded before Start subscribes are not processed. Handlers are
 * removed in OnDestroy so a destroyed instance is not called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    public class PlanetMaterialsSwitchHandler : MonoBehaviour
    {
        [SerializeField] private MaterialsSceneDefinition[] _sceneDefinitions;
        [SerializeField] private MaterialList _materials;

        private void Start()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }

        private void OnSceneLoaded(Scene current, LoadSceneMode mode)
        {
            foreach (var definition in _sceneDefinitions)
            {
                if (string.CompareOrdinal(definition.sceneName, current.name) == 0)
                {
                    SetMaterialsParameters(definition);
                    return;
                }
            }
        }

        /// <summary>
        /// Intentionally empty; materials keep the last applied definition after a scene unloads.
        /// </summary>
        private void OnSceneUnloaded(Scene current)
        {
        }

        private void SetMaterialsParameters(MaterialsSceneDefinition definition)
        {
            foreach (var mat in _materials.materials)
            {
                // Integer world scale and position are packed into x and y of a shader vector,
                // with z and w set to zero.
                mat.SetVector("_Scale_World", new Vector4(definition.scaleWorld.x, definition.scaleWorld.y, 0, 0));
                mat.SetVector("_Position_World",
                    new Vector4(definition.positionWorld.x, definition.positionWorld.y, 0, 0));
                mat.SetTexture("_Mask_Terraformation", definition.maskTerraformation);
                mat.SetTexture("_Rock_Color", definition.rockColor);
                mat.SetTexture("_Moss_Diffuse", definition.mossDiffuse);
            }
        }

        /// <summary>
        /// Serializable so each scene's settings can be filled in the inspector.
        /// </summary>
        [System.Serializable]
        struct MaterialsSceneDefinition
        {
            public string sceneName;
            public Vector2Int scaleWorld;
            public Vector2Int positionWorld;
            public Texture2D maskTerraformation;
            public Texture2D rockColor;
            public Texture2D mossDiffuse;
        }
    }
}
