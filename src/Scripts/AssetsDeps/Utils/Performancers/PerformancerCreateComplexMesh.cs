/*
 * Swaps an object's child colliders for a MeshCollider built from its most detailed child mesh
 * when the player is close, and back when the player is far. The GlobalCoroutineUpdater base
 * drives it: IsUpdateReady fetches the active player once, PreUpdateComponents refreshes the
 * player position shared by every instance, and UpdateComponent compares that position with a
 * radius derived from the object's scale. Colliders change only on transitions between in range
 * and out of range.
 */
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft {
public class PerformancerCreateComplexMesh : GlobalCoroutineUpdater<PerformancerCreateComplexMesh, PerformancersManager>
{
    MeshCollider complexMeshCollider;
    bool _enabled;
    float disableIfPlayerIsFarerThan;
    Collider[] _childrenColliders;
    /// <summary>
    /// Static, so all instances share one player lookup and one sampled position.
    /// </summary>
    protected static PlayerMainController _playerMainController;
    private static Vector3 _playerPosition;

    protected override void StartImpl()
    {
        _numUpdatesPerFrame = 100;
        disableIfPlayerIsFarerThan = Mathf.Max(gameObject.transform.localScale.x, gameObject.transform.localScale.y);
        disableIfPlayerIsFarerThan = Mathf.Max(disableIfPlayerIsFarerThan, gameObject.transform.localScale.z);
        // Example: local scale (2, 3, 1) gives max 3 times 15 = 45 units, compared squared as
        // 2025.
        disableIfPlayerIsFarerThan *= 15f;

        CreateColliderComplexMesh();

        // Collected after creating the mesh collider, so the list includes it and
        // SetExistingCollidersStatus must skip it.
        _childrenColliders = GetComponentsInChildren<Collider>();
    }

    protected override bool IsUpdateReady()
    {
        if (_playerMainController == null)
            _playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();

        return _playerMainController != null;
    }

    protected override void PreUpdateComponents()
    {
        if (_playerMainController != null)
            _playerPosition = _playerMainController.gameObject.transform.position;
    }

    protected override void UpdateComponent()
    {
        // Also stops when no mesh was found or the component disabled itself for an unreadable
        // mesh.
        if (complexMeshCollider == null || !enabled)
            return;

        bool inRange = math.distancesq(_playerPosition, transform.position) <= (disableIfPlayerIsFarerThan * disableIfPlayerIsFarerThan);

        // _enabled starts false, so the first swap happens the first time the player comes in
        // range.
        if (_enabled != inRange)
        {
            complexMeshCollider.enabled = inRange;
            SetExistingCollidersStatus(!inRange);
            _enabled = inRange;
        }
    }

    void CreateColliderComplexMesh()
	{
        if (complexMeshCollider == null)
        {
            GameObject complexMeshChild = null;
            int complexMeshChildCount = 0;
            //Get complex mesh child to create complex mesh collider
            var childMeshFilters = GetComponentsInChildren<MeshFilter>();

            foreach (var childMeshFilter in childMeshFilters)
            {
                // Strict comparison keeps the first of equally sized meshes and never picks a
                // zero-vertex mesh.
                if (childMeshFilter.sharedMesh.vertexCount > complexMeshChildCount)
                {
                    complexMeshChildCount = childMeshFilter.sharedMesh.vertexCount;

                    complexMeshChild = childMeshFilter.gameObject;
                }
            }

            if (complexMeshChild != null && !complexMeshChild.GetComponent<MeshFilter>().sharedMesh.isReadable)
            {
                Debug.Log("Mesh is not readable so cant be used in Create Complex Mesh : " + complexMeshChild.GetComponent<MeshFilter>().name + " (" +
                    complexMeshChild.transform.parent.gameObject.name + ") Enable Read/Write on the mesh.", complexMeshChild.transform.parent.gameObject);

                // Disabling the component stops UpdateComponent from doing anything for this
                // object.
                enabled = false;

                return;
            }

            if (complexMeshChild != null)
            {
                //Set mesh properties and create complex mesh for player
                complexMeshCollider = complexMeshChild.AddComponent<MeshCollider>();
                complexMeshCollider.sharedMesh = complexMeshChild.GetComponent<MeshFilter>().sharedMesh;

                complexMeshCollider.enabled = true;
            }
        }
    }

    private void SetExistingCollidersStatus(bool enabled)
    {
        foreach (var collider in _childrenColliders)
        {
            if (collider != complexMeshCollider)
            {
                collider.enabled = enabled;
            }
        }
    }
}
}
