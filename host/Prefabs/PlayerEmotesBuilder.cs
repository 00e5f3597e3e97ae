using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceCraft.Host
{
    // The player's third person view for emotes (PlayerThirdPersonView): the camera's brain, off until an emote plays,
    // the free-look rig that orbits the player, the emote shortcut input and the gameplay inputs an emote turns off.
    public static class PlayerEmotesBuilder
    {
        public static void Build(GameObject root, GameObject cameraObject, PlayerThirdPersonView thirdPerson, PlayerControls controls)
        {
            CinemachineBrain brain = cameraObject.AddComponent<CinemachineBrain>();
            brain.enabled = false;
            GameObject rig = new GameObject("ThirdPersonRig");
            rig.transform.SetParent(root.transform, false);
            rig.AddComponent<CinemachineFreeLook>();
            rig.AddComponent<CinemachineCollider>();
            rig.AddComponent<CinemachineInputProvider>();
            Serialized.Set(thirdPerson, "_cinemachineBrain", brain);
            Serialized.Set(thirdPerson, "_emotesShortcuts", new[] { controls.Reference("Emote") });
            Serialized.Set(thirdPerson, "_actionsToDisable", new InputActionReference[] { controls.Reference("Move"), controls.Reference("Jump"), controls.Reference("Action") });
        }
    }
}
