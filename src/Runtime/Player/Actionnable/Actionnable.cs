/*
 * Highlights a raycast-detected object while it is hovered, and passes hover and action events to
 * an ActionnableInteractive on the same gameObject when there is one. OnHover and OnHoverOut both
 * go through HandleHoverMaterial, which takes one of two paths. For deconstruction targets it
 * saves each renderer's materials in _savedMaterials and swaps every slot for the deconstruction
 * material. For other objects it appends copies of the hover material, and later strips them by
 * name. OnAction restores and empties the saved materials, so acting on a hovered deconstruction
 * target puts its look back before the interactive action runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    // Attach to a gameObject that has to be detected by raycast for a different action later
    public class Actionnable : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance and reassigned on each HandleHoverMaterial call, so it only
        /// holds the material from the latest hover change.
        /// </summary>
        protected static Material _hoverMaterial;
        /// <summary>
        /// Shared by every instance; Start fetches it only while it is still null.
        /// </summary>
        protected static BaseHudHandler _hudHandler;
        /// <summary>
        /// When null, the component's own gameObject gets the highlight; ActionDeconstructible
        /// targets use their root object instead.
        /// </summary>
        public GameObject modelToHover;

        protected bool _hovering;
        /// <summary>
        /// Original material arrays of renderers swapped on the deconstruction path, keyed by
        /// renderer; emptied by OnAction and at the end of every hover-out.
        /// </summary>
        private Dictionary<MeshRenderer, Material[]> _savedMaterials = new Dictionary<MeshRenderer, Material[]>();
        
        public virtual void Start()
        {
            _hudHandler = _hudHandler != null ?_hudHandler : Managers.GetManager<BaseHudHandler>();
        }

        public virtual void OnAction()
        {
            if (_savedMaterials.Count > 0)
            {
                foreach (var kvp in _savedMaterials)
                {
                    // Renderers destroyed since the swap compare equal to null in Unity and are
                    // skipped.
                    if (kvp.Key != null) // Check if the object still exists
                    {
                        kvp.Key.sharedMaterials = kvp.Value;
                    }
                }
            }
            _savedMaterials.Clear();

            // The action is forwarded only when an ActionnableInteractive sits on the same
            // gameObject.
            if (GetComponent<ActionnableInteractive>() != null)
            {
                GetComponent<ActionnableInteractive>().OnActionInteractive(true); 
            }
        }

        public virtual void OnHover()
        {
            if (GetComponent<ActionnableInteractive>() != null)
            {
                GetComponent<ActionnableInteractive>().OnHoverInteractive();
            }

            HandleHoverMaterial(true);
            _hovering = true;
        }

        public virtual void OnHoverOut()
        {
            if (GetComponent<ActionnableInteractive>() != null)
            {
                GetComponent<ActionnableInteractive>().OnHoverOutInteractive();
            }

            HandleHoverMaterial(false);
            _hovering = false;
        }

        private void HandleHoverMaterial(bool isHovering)
        {
            if (Managers.GetManager<VisualsResourcesHandler>() == null)
                return;
            _hoverMaterial = Managers.GetManager<VisualsResourcesHandler>().GetHoverMinableMaterial();
            GameObject hovering_obj = modelToHover == null ? gameObject : modelToHover;

            bool is_deconstructible = false;
            // ActionDeconstructible also changes which object is highlighted, while
            // ActionPanelDeconstruct keeps the hover object and only changes the material.
            if (this is ActionDeconstructible deconstructible)
            {
                hovering_obj = deconstructible.GetRootGameObject();
                _hoverMaterial = Managers.GetManager<VisualsResourcesHandler>().GetDeconstructionMaterial();
                is_deconstructible = true;
            }
            else if (this is ActionPanelDeconstruct)
            {
                _hoverMaterial = Managers.GetManager<VisualsResourcesHandler>().GetDeconstructionMaterial();
                is_deconstructible = true;
            }

            // If no deconstruction material is available, fall back to the hover material and the
            // append-and-strip path.
            if (_hoverMaterial == null)
            {
                _hoverMaterial = Managers.GetManager<VisualsResourcesHandler>().GetHoverMinableMaterial();
                is_deconstructible = false;
            }

            foreach (MeshRenderer meshRenderer in hovering_obj.GetComponentsInChildren<MeshRenderer>())
            {
                // Renderers on objects whose name contains Flower, Plant or Tree are left
                // untouched on both paths.
                if (meshRenderer.gameObject.name.Contains("Flower") || meshRenderer.gameObject.name.Contains("Plant") ||
                    meshRenderer.gameObject.name.Contains("Tree"))
                {
                    continue;
                }

                // ActionnableDoNotHover on the renderer's object or any parent opts out of the
                // normal highlight only; deconstruction ignores it.
                if (!is_deconstructible)
                {
                    if (meshRenderer.gameObject.GetComponentInParent<ActionnableDoNotHover>() != null)
                    {
                        continue;
                    }
                }

                // Deconstruction hover saves the original array, then fills every slot with the
                // deconstruction material, e.g. [A, B] becomes [D, D].
                if (is_deconstructible && isHovering)
                {
                    Material[] mats = new Material[meshRenderer.sharedMaterials.Length];
                    _savedMaterials[meshRenderer] = meshRenderer.sharedMaterials;
                    for (int i = 0; i < meshRenderer.sharedMaterials.Length; i++)
                    {
                        mats[i] = _hoverMaterial;
                    }

                    meshRenderer.sharedMaterials = mats;
                    continue;
                }

                // Deconstruction hover-out restores the saved array; renderers with no saved entry
                // keep what they have.
                if (is_deconstructible && !isHovering && _savedMaterials.TryGetValue(meshRenderer, out var savedMats))
                {
                    meshRenderer.sharedMaterials = savedMats;
                    continue;
                }

                if (is_deconstructible) continue;

                List<Material> new_materials = new List<Material>(meshRenderer.sharedMaterials);

                // Runs backwards so RemoveAt only shifts slots that were already visited.
                for (int i_mat = meshRenderer.sharedMaterials.Length - 1; i_mat >= 0; i_mat--)
                {
                    new_materials[i_mat] = meshRenderer.sharedMaterials[i_mat];
                    if (new_materials[i_mat] == null ||
                        new_materials[i_mat].name.Split(' ') == null)
                    {
                        continue;
                    }

                    // Only the first space-separated part of the name is compared, so a name with
                    // a suffix after a space still matches the hover material.
                    bool name_same = new_materials[i_mat].name.Split(' ')[0] == _hoverMaterial.name;
                    // A renderer that already carries the hover material ends the whole method, so
                    // no renderer gets a second set; later renderers are not visited either.
                    if (isHovering && name_same) return; // hover
                    if (!isHovering && name_same)
                    {

                        // Hover-out strips every hover copy, e.g. [A, B, H, H] goes back to [A,
                        // B].
                        new_materials.RemoveAt(i_mat);
                        SetAllowGPUDrivenRendering(meshRenderer, true);
                    }
                }

                if (isHovering)
                {
                    // One copy is appended per existing slot, so [A, B] becomes [A, B, H, H].
                    for (int i = 0; i < meshRenderer.sharedMaterials.Length; i++)
                    {
                        new_materials.Add(_hoverMaterial);
                    }
                    SetAllowGPUDrivenRendering(meshRenderer, false);
                }

                meshRenderer.sharedMaterials = new_materials.ToArray();
                
            }
            
            // Because this clears after every hover-out, OnAction only finds entries while a
            // deconstruction hover is active.
            if (!isHovering)
            {
                _savedMaterials.Clear();
            }
        }
        
        /// <summary>
        /// Maps allow=false to proxy-volume light probes while hover copies are on, and allow=true
        /// back to blended probes once they are stripped.
        /// </summary>
        private static void SetAllowGPUDrivenRendering(MeshRenderer renderer, bool allow)
        {
            if (!allow)
                renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.UseProxyVolume;
            else
                renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
        }
    }
}
