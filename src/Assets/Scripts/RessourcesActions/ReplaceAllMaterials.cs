/*
 * The first replace that touches a renderer records its shared materials, then every slot gets the
 * one material. ResetMaterialsToOriginal puts the recorded arrays back and forgets them, so a
 * later replace records afresh. The flag tells whether a replace happened since the last reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    // Puts one material on the renderers of an object and its children (ghosts, highlights), and can put the
    // original materials back.
    public class ReplaceAllMaterials : MonoBehaviour
    {
        /// <summary>
        /// Only the first array seen for a renderer is kept, so replacing twice in a row still
        /// restores the real originals.
        /// </summary>
        private readonly Dictionary<Renderer, Material[]> _originalMaterials = new Dictionary<Renderer, Material[]>();
        private bool _materialsAreReplaced;

        public void SetMaterialOnAllChildren(Material material)
        {
            // true also takes inactive children.
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                SetMaterial(renderer, material);
            }
            _materialsAreReplaced = true;
        }

        public void SetMaterialOnMeshRenderers(Material material)
        {
            foreach (MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>(true))
            {
                SetMaterial(renderer, material);
            }
            _materialsAreReplaced = true;
        }

        public void ResetMaterialsToOriginal()
        {
            foreach (KeyValuePair<Renderer, Material[]> pair in _originalMaterials)
            {
                // Renderers destroyed since the replace compare equal to null and are skipped.
                if (pair.Key != null)
                {
                    pair.Key.sharedMaterials = pair.Value;
                }
            }
            _originalMaterials.Clear();
            _materialsAreReplaced = false;
        }

        public bool GetMaterialsAreReplaced()
        {
            return _materialsAreReplaced;
        }

        private void SetMaterial(Renderer renderer, Material material)
        {
            Material[] current = renderer.sharedMaterials;
            if (!_originalMaterials.ContainsKey(renderer))
            {
                _originalMaterials[renderer] = current;
            }
            // At least one slot: a renderer with 3 materials gets 3 copies, one with none gets 1.
            Material[] replaced = new Material[Mathf.Max(1, current.Length)];
            for (int i = 0; i < replaced.Length; i++)
            {
                replaced[i] = material;
            }
            renderer.sharedMaterials = replaced;
        }
    }
}
