/*
 * Hides a group of child MeshRenderers when a linecast from the player to this object is blocked
 * by occlusion geometry. After a random delay it records the children's enabled renderers and
 * offers itself to MeshOccluderHandler, which calls TryToOcclude or SetRenderersStatus during its
 * sweeps. Destruction removes it from the handler while its scene is loaded.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpaceCraft {
public class MeshOccluder : MonoBehaviour
{
    private List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
    /// <summary>
    /// Forces the first SetRenderersStatus call to apply even when it matches the default false of
    /// previousShow.
    /// </summary>
    private bool firstInit = true;
    private bool previousShow;

    void Start()
    {
        // The random 0.5 to 2 second delay spreads registration work across frames.
        Invoke(nameof(RegisterMeshOccluder), Random.Range(0.5f, 2.0f));
    }

    private void RegisterMeshOccluder()
    {
        foreach (var child in new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>()))
        {
            // Renderers disabled at registration are never managed, so they stay as they are.
            if (child.enabled)
                meshRenderers.Add(child);
        }

        Managers.GetManager<MeshOccluderHandler>().AddToMeshOccluders(this, meshRenderers);
    }

    public void TryToOcclude(Vector3 playerObjectPosition, int occlusionMask)
    {
        //Linecast doesnt cast if start is within collider
        var localpos = transform.position;
        // The line goes to the object's pivot, so any hit on the mask, even behind the pivot's
        // renderers, hides the whole group.
        if (Physics.Linecast(playerObjectPosition, localpos,
         out RaycastHit hitObject, occlusionMask))
            SetRenderersStatus(false);
        else
            SetRenderersStatus(true);
    }

    public void SetRenderersStatus(bool show)
    {
        // Skips re-applying an unchanged state, so renderers toggled elsewhere are left until the
        // state flips.
        if (show == previousShow && !firstInit)
            return;

        foreach (var renderer in meshRenderers)
        {
            if (renderer != null)
                renderer.enabled = show;
        }

        previousShow = show;
        firstInit = false;
    }

    private void OnDestroy()
    {
        // Unregisters only while the object's scene is still loaded.
        if (gameObject.scene.isLoaded)
        {
            MeshOccluderHandler meshOccluderHandler = Managers.GetManager<MeshOccluderHandler>();
            if (meshOccluderHandler != null)
                meshOccluderHandler.RemoveFromMeshOccluders(this);
        }
    }
}
}
