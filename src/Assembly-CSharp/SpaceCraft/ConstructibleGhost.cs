/*
 * Turns an object into a build preview that follows the player's aim and can be placed. InitGhost
 * strips it down to a visual-only shape. It removes particles, colliders, audio, vehicle scripts
 * and children marked DestroyIfGhost, makes it kinematic and non-static, and adds ConstraintOnAim
 * and GhostPlacementChecker. Place asks that checker whether the current pose is allowed. It then
 * commits the ghost in one of three ways, destroys the ghost and returns whether anything
 * happened. While the ghost exists, its Update keeps the gamepad build hints visible; OnDestroy
 * hides them again.
 */
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
public class ConstructibleGhost : MonoBehaviour
{
    private Group _groupConstructible;
    /// <summary>
    /// The world object the ghost stands for when an existing buildable item is being moved. It is
    /// null when building from a group.
    /// </summary>
    private WorldObject _sourceWo;
    private PlayerAimController _playerAimController;

    /// <summary>
    /// Must run before Place, because Place reads the GhostPlacementChecker component that this
    /// method adds.
    /// </summary>
    public void InitGhost(Group ghostGroupConstructible, PlayerAimController playerAimController, WorldObject wo = null)
    {
        _groupConstructible = ghostGroupConstructible;
        _playerAimController = playerAimController;
        _sourceWo = wo;
        // Puts the ghost on the layer named by GameConfig.layerIgnoreRaycast, so raycasts that use
        // that layer's mask skip the ghost's own mesh.
        gameObject.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
        GameObjects.RemoveParticlesOnChildren(gameObject);
        GameObjects.SetKinematicOnChildren(gameObject, true);
        GameObjects.RemoveCollidersOnChildren(gameObject);
        // Components are added only when absent, so calling InitGhost again on the same object
        // does not stack duplicates.
        if (gameObject.GetComponent<ConstraintOnAim>() == null)
        {
            gameObject.AddComponent<ConstraintOnAim>();
        }

        if (gameObject.GetComponent<GhostPlacementChecker>() == null)
        {
            gameObject.AddComponent<GhostPlacementChecker>();
        }

        // Static objects cannot move, and the ghost is moved every frame. So the root and every
        // child must be non-static.
        gameObject.isStatic = false;
        foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
        {
            child.gameObject.isStatic = false;
        }

        GameObjects.DestroyComponentsInChildren<AudioSource>(gameObject);
        foreach (DestroyIfGhost script in gameObject.GetComponentsInChildren<DestroyIfGhost>())
        {
            // DestroyImmediate removes these children at once, instead of at the end of the frame.
            DestroyImmediate(script.gameObject);
        }

        GameObjects.DestroyComponentsInChildren<EVP.VehicleAudio>(gameObject);
        GameObjects.DestroyComponentsInChildren<EVP.VehicleController>(gameObject);
    }

    private void Update()
    {
        // Runs every frame, so the hints come back even if other code hides them while the ghost
        // is alive.
        SetGamepadButtonHints(true);
        if (Managers.GetManager<WindowsHandler>().GetHasUiOpen())
        {
            // Any open UI window cancels the build preview.
            DestroyGhost();
        }
    }

    /// <summary>
    /// Returns false and keeps the ghost only while the checker reports status 0. In every other
    /// case the ghost is destroyed and true is returned.
    /// </summary>
    public bool Place(System.Action<GameObject> result = null)
    {
        if (gameObject.GetComponent<GhostPlacementChecker>().GetPositioningStatus() == true)
        {
            ConstraintSamePanel constraintSamePanel = gameObject.GetComponent<ConstraintSamePanel>();
            // Panel ghost: the local preview on the aimed-at panel is dropped. Then the panel is
            // switched through the network with ids refreshed and a dissolve effect, and result
            // receives null.
            if (constraintSamePanel != null)
            {
                constraintSamePanel.enabled = false;
                constraintSamePanel.GetAimedAtPanel().CancelLocalPanel();
                constraintSamePanel.GetAimedAtPanel()
                    .ChangePanel(constraintSamePanel.GetAssociatedSubPanelType(), refreshIds: true, disolve: true);
                result?.Invoke(null);
            }
            else
            {
                GroupItem groupItem = _groupConstructible as GroupItem;
                // Moving an existing buildable item drops its world object at the ghost's pose. If
                // the ghost sits exactly at the world origin, nothing is dropped and result is not
                // invoked, but the ghost is still destroyed.
                if (groupItem != null && groupItem.GetUsableType() == DataConfig.UsableType.Buildable)
                {
                    // NOTE : it is a buildable item from world, so drop on floor to move it
                    if (math.lengthsq(gameObject.transform.position) > 0)
                    {
                        WorldObjectsHandler.Instance.DropOnFloorWithRotation(_sourceWo, gameObject.transform.position,
                            gameObject.transform.rotation);
                        result?.Invoke(null);
                    }
                }
                else
                {
                    // Any other group creates a new world object at the ghost's pose. Result is
                    // handed on to that call.
                    WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(_groupConstructible,
                        gameObject.transform.position, gameObject.transform.rotation, true, false, true, false, result);
                }
            }
            Destroy(gameObject);
            return true;
        }
        else
        {
            return false;
        }
    }

    public PlayerAimController GetPlayerAimController()
    {
        return _playerAimController;
    }

    /// <summary>
    /// Cancelling a panel ghost first restores the panel that was being aimed at, then removes the
    /// ghost.
    /// </summary>
    public void DestroyGhost()
    {
        if (GetComponent<ConstraintSamePanel>() != null)
        {
            GetComponent<ConstraintSamePanel>().ResetPreviousAimAtPanel();
        }

        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        SetGamepadButtonHints(false);
    }

    private void SetGamepadButtonHints(bool visible)
    {
        GamepadConfig.Instance.SetGamepadHintButtonVisible("Build", visible);
        GamepadConfig.Instance.SetGamepadHintButtonVisible("Rotate", visible);
        GamepadConfig.Instance.SetGamepadHintButtonVisible("Chain", visible);
        GamepadConfig.Instance.SetGamepadHintButtonVisible("Cancel", visible);
    }
}
}
