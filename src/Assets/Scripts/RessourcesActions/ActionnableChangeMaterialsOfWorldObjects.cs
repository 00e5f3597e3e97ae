using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Change the materials of GameObjects indicated.
    /// Materials are changed when hovered, and reset when not hovered
    /// The materials to replace are all the materials
    /// Use adding function to add or remove GameObjects
    /// </summary>
    public class ActionnableChangeMaterialsOfWorldObjects : Actionnable
    {
        /// <summary>
        /// May hold duplicates and destroyed objects; null entries are skipped when applying or
        /// resetting.
        /// </summary>
        List<GameObject> _gameObjectsToChange = new();

        [SerializeField]
        Material _materialToReplace;

        public void Add(GameObject go)
        {
            _gameObjectsToChange.Add(go);

            // An object added while hovered gets the hover material immediately.
            if (_hovering)
            {
                ChangeGameObjectMaterial(go);
            }
        }

        public void Remove(GameObject go)
        {
            // Only objects that were actually in the list are reset.
            if (_gameObjectsToChange.Remove(go))
            {
                if (_hovering)
                {
                    ResetGameObjectsMaterial(go);
                }
            }
        }

        public void Clear()
        {
            // This resets before clearing; after the clear the list would be empty and nothing
            // would be reset.
            if (_hovering)
            {
                ResetGameObjectsMaterial();
            }

            _gameObjectsToChange.Clear();
        }

        /// <summary>
        /// This does not call base.OnHover(), so _hovering is maintained here directly.
        /// </summary>
        public override void OnHover()
        {
            ChangeGameObjectsMaterial();
            _hovering = true;
        }

        public override void OnHoverOut()
        {
            ResetGameObjectsMaterial();
            _hovering = false;
        }

        public void SetMaterialWhenHovering(Material material)
        {
            _materialToReplace = material;
        }

        private void ChangeGameObjectsMaterial()
        {
            foreach (GameObject go in _gameObjectsToChange)
            {
                ChangeGameObjectMaterial(go);
            }
        }

        private void ChangeGameObjectMaterial(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            // Change le materiau
            ReplaceAllMaterials rp = go.GetComponent<ReplaceAllMaterials>();
            if (rp == null)
            {
                // The ReplaceAllMaterials component is added on first use and left on the object,
                // so a later reset can find it.
                rp = go.AddComponent<ReplaceAllMaterials>();
            }
            rp.SetMaterialOnAllChildren(_materialToReplace);
        }

        // Remise à zéro
        private void ResetGameObjectsMaterial()
        {
            foreach (GameObject go in _gameObjectsToChange)
            {
                ResetGameObjectsMaterial(go);
            }
        }

        // Remise à zéro
        public void ResetGameObjectsMaterial(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            // No ReplaceAllMaterials component means this object's materials were never replaced.
            if (go.GetComponent<ReplaceAllMaterials>() == null)
            {
                return;
            }

            go.GetComponent<ReplaceAllMaterials>().ResetMaterialsToOriginal();
        }

        // Remise à zéro
        private void OnDestroy()
        {
            if (_hovering)
            {
                // Dans certains cas, l'objet est détruit lorsqu'on change de scene, ce qui entraine un output console / erreur
                if (gameObject.scene.isLoaded)
                {
                    ResetGameObjectsMaterial();
                }
            }
        }
    }
}
