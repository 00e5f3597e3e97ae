/*
 * Plays a dissolve effect on an object's mesh renderers. ApplyMaterial swaps each material that
 * has a base map for a copy of a dissolve material carrying the same texture and normal map. The
 * originals are kept per renderer so they can be restored later. Update then shifts the shared
 * _threshold value each frame. Construction lowers it from 0.7 until it reaches 0.1; the original
 * materials then come back and the component removes itself. Destruction raises it from 0.2 until
 * it reaches 1; the component then stops updating and keeps the dissolve look.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace SpaceCraft
{
public class GhostFx : MonoBehaviour
{
    /// <summary>
    /// Filled by ApplyMaterial. It stays null until the delayed start runs, and Update returns
    /// early while it is null.
    /// </summary>
    Renderer[] renderers;
    /// <summary>
    /// Threshold change per frame at 60 frames per second. It is negative for construction and
    /// positive for destruction.
    /// </summary>
    float changeSpeedValue = 0f;

    /// <summary>
    /// Holds one original material array per renderer, in the same order as renderers.
    /// ResetMaterialsToOriginal pairs them by index.
    /// </summary>
    private List<Material[]> originalMaterials = new List<Material[]>();

    /// <summary>
    /// Copies created by ApplyMaterial. They are destroyed in OnDestroy.
    /// </summary>
    private List<Material> toDestroyMaterials = new List<Material>();

    void Awake()
    {
        // Stays disabled until the delayed start, so Update does not run before there are
        // materials to change.
        enabled = false;
    }

    void Update()
    {
        // Multiplying by 60 × deltaTime keeps the speed independent of frame rate. For example,
        // -0.015 at 60 fps gives -0.015 per frame, and at 30 fps gives -0.03 per frame.
        ChangeDisolveFactor(changeSpeedValue * 60 * Time.deltaTime);
    }

    public void StartConstructionDisolveAnimation(float time = 1f)
    {
        // With time 1, the threshold falls 0.015 per 60 fps frame from 0.7 to 0.1. That is 40
        // frames, about 0.67 seconds. A larger time gives a slower animation.
        StartDisolveAnimation(-0.015f / time, 0.7f, Managers.GetManager<VisualsResourcesHandler>().GetConstructionMaterial());
    }

    public void StartDestructDisolveAnimation(float time)
    {
        // With time 1, the threshold rises 0.01 per 60 fps frame from 0.2 to 1. That is 80 frames,
        // about 1.33 seconds.
        StartDisolveAnimation(0.010f / time, 0.2f, Managers.GetManager<VisualsResourcesHandler>().GetConstructionMaterial());
    }

    public void StartDisolveAnimation(float _changeValue, float _initDisolveFactor, Material _materialWithDisolveTreshold)
    {
        StartCoroutine(StartDisolveAnimationDelayed(_changeValue, _initDisolveFactor, _materialWithDisolveTreshold));
    }

    IEnumerator StartDisolveAnimationDelayed(float _changeValue, float _initDisolveFactor, Material _materialWithDisolveTreshold)
    {
        // Waits one frame before swapping materials and enabling Update.
        yield return null;
        enabled = true;
        changeSpeedValue = _changeValue;
        ApplyMaterial(_materialWithDisolveTreshold);
        SetDisolveFactor(_initDisolveFactor);
    }

    void ChangeDisolveFactor(float _factorValueIncrease)
    {
        // Reads the first material's _threshold from each renderer. The last renderer that has the
        // property decides the value. If none has it, the value stays 0.
        float currentDissolveValue = 0f;
        if (renderers == null)
        {
            return;
        }

        foreach (Renderer renderer1 in renderers)
        {
            if (renderer1 == null)
            {
                continue;
            }

            if (renderer1.sharedMaterials.Length != 0)
            {
                if (renderer1.sharedMaterials[0].HasProperty("_threshold"))
                {
                    currentDissolveValue = renderer1.sharedMaterials[0].GetFloat("_threshold");
                }
            }
        }

        // Construction is finished once the threshold is at or below 0.1.
        if (currentDissolveValue <= 0.1f && changeSpeedValue < 0)
        {
            ResetMaterialsToOriginal();
            Destroy(this);
        }
        else if (currentDissolveValue >= 1 && changeSpeedValue > 0)
        {
            // Destruction only stops updating. The dissolve materials stay on the object.
            enabled = false;
        }
        else if (_factorValueIncrease == 0)
        {
            ResetMaterialsToOriginal();
            Destroy(this);
        }

        SetDisolveFactor(currentDissolveValue + _factorValueIncrease);
    }

    public void SetDisolveFactor(float _factorValue)
    {
        // Writes the same threshold into every non-null shared material of every renderer.
        foreach (Renderer renderer in renderers)
        {
            if (renderer == null)
            {
                continue;
            }

            for (int i = 0; i < renderer.sharedMaterials.Length; i++)
            {
                if (renderer.sharedMaterials[i] == null)
                {
                    continue;
                }

                renderer.sharedMaterials[i].SetFloat("_threshold", _factorValue);
            }
        }
    }

    /// <summary>
    /// Collects the MeshRenderers in children, including this object. Call it once per component,
    /// because every call adds new entries to originalMaterials.
    /// </summary>
    public void ApplyMaterial(Material _material, string materialProperty = "_BaseMap")
    {
        renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (Renderer renderer in renderers)
        {
            // Null entries are skipped, so the new array can be shorter than the original.
            List<Material> newMaterials = new List<Material>(renderer.sharedMaterials.Length);
            originalMaterials.Add(renderer.sharedMaterials);

            for (int i = 0; i < renderer.sharedMaterials.Length; i++)
            {
                if (renderer.sharedMaterials[i] == null)
                {
                    continue;
                }

                if (renderer.sharedMaterials[i].HasProperty(materialProperty))
                {
                    Texture originalTexture = renderer.sharedMaterials[i].GetTexture(materialProperty);
                    Texture originalNormal = renderer.sharedMaterials[i].GetTexture("_BumpMap");
                    Material mat = new Material(_material);
                    toDestroyMaterials.Add(mat);
                    // The copy takes the original base texture, and the normal map when one
                    // exists.
                    mat.SetTexture("_texture", originalTexture);
                    if (originalNormal != null)
                    {
                        mat.SetTexture("_mormal_map", originalNormal);
                    }

                    newMaterials.Add(mat);
                }
                else
                {
                    newMaterials.Add(renderer.sharedMaterials[i]);
                }
            }

            // Destroys the renderer's instance materials before its shared array is replaced with
            // the new list.
            for (int i = 0; i < renderer.materials.Length; i++)
            {
                Destroy(renderer.materials[i]);
            }

            renderer.sharedMaterials = newMaterials.ToArray();
        }
    }

    public void ResetMaterialsToOriginal()
    {
        for (int r = 0; r < renderers.Length; r++)
        {
            Renderer renderer = renderers[r];

            if (renderer == null)
            {
                continue;
            }
            // Slots whose current material is null stay null in the restored array.
            Material[] newMaterials = new Material[renderer.sharedMaterials.Length];
            for (int i = 0; i < renderer.sharedMaterials.Length; i++)
            {
                if (renderer.sharedMaterials[i] == null)
                {
                    continue;
                }

                // Restores by matching index r in renderers and index i in the original array.
                if (originalMaterials[r] != null)
                {
                    //NOTE : to prevent not reverting mat that were not changed with disolve, like hover material
                    if(renderer.sharedMaterials[i].name.Contains("Hover"))
                    {
                        newMaterials[i] = renderer.sharedMaterials[i];
                    }
                    else
                    {
                        newMaterials[i] = originalMaterials[r][i];
                    }
                }
            }

            renderer.sharedMaterials = newMaterials;
        }
    }

    void OnDestroy()
    {
        // Only the dissolve copies are destroyed here; the restored original materials are not
        // touched.
        foreach (Material tmpMaterial in toDestroyMaterials)
        {
            Destroy(tmpMaterial);
        }
    }
}
}
