/*
 * Switches a machine's child components on or off according to whether the base has energy, how
 * far the active player is and whether the object sits under water. Awake caches the child
 * components and emissive materials, forces everything off, then registers with the energy
 * handler, which calls CheckEnergyStatus on each periodic pass. CheckEnergyStatus works out the
 * distance and water states and passes them, with the energy flag, to ChangeComponentsStatuts.
 * That method acts only when one of the three flags differs from the last call. The player,
 * controller and handler references are static and shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class RequireEnergy : MonoBehaviour
    {

        /// <summary>
        /// Zero means unset: Awake replaces it with the 30-unit default, so a distance of exactly
        /// zero cannot be configured.
        /// </summary>
        [Tooltip("Every RequireEnergy farest than this from the player will be disabled")]
        public float disableIfPlayerIsFurtherThan = 0;
        /// <summary>
        /// When true, child canvases are left as they are whatever the energy, distance or water
        /// state.
        /// </summary>
        public bool ignoreCanvas = false;
        /// <summary>
        /// When false, being under water cuts machine energy, visuals and sound as if the power
        /// were off.
        /// </summary>
        public bool worksUnderWater;

        private List<Turn_Move> turnMoveComponents = new List<Turn_Move>();
        private List<Light> lightComponents = new List<Light>();
        private List<ParticleSystem> particlesComponents = new List<ParticleSystem>();
        /// <summary>
        /// Parallel lists: the status at index i belongs to material i, and OnDestroy restores
        /// keyword state from them. Keywords are changed on shared materials, which affects every
        /// renderer that uses the same material.
        /// </summary>
        private List<Material> originalEmissiveMaterial = new List<Material>();
        private List<bool> originalEmissiveMaterialStatus = new List<bool>();
        private List<MachineGrower> machineGrowerComponents = new List<MachineGrower>();
        private List<MachineOutsideGrower> machineOutsideGrowerComponents = new List<MachineOutsideGrower>();
        private List<Canvas> canvasComponents = new List<Canvas>();
        private List<MachineGenerator> machineGeneratorComponents = new List<MachineGenerator>();
        private List<AudioSource> audioSourceComponents = new List<AudioSource>();
        private List<MachineGrowerIfLinkedGroup> machineGrowerIfLinkedGroupComponents = new List<MachineGrowerIfLinkedGroup>();
        private List<MachineAutoCrafter> machineAutoCrafterComponents = new List<MachineAutoCrafter>();
        private List<MachineDisintegrator> machineDisintegratorComponents = new List<MachineDisintegrator>();
        /// <summary>
        /// Used when the inspector value is left at zero.
        /// </summary>
        private static float defaultDisableIfPlayerIsFartherThan = 30f;
        /// <summary>
        /// Cached once from the active player controller and shared by all instances.
        /// </summary>
        private static GameObject player;
        private WorldObject worldObject;
        private static WaterHandler waterHandler;
        private static PlayerMainController playerMainController;
        private static WorldUnitsHandler worldUnitsHandler;
        /// <summary>
        /// Flags from the last applied update. ChangeComponentsStatuts compares against them to
        /// skip repeated work, and the parameterless CheckEnergyStatus reuses the energy flag.
        /// </summary>
        private bool previousGlobalEnergy;
        private bool previousIsTooFar;
        private bool previousDisableCauseUnderWater;


        private void Awake()
        {
            if (disableIfPlayerIsFurtherThan == 0)
                disableIfPlayerIsFurtherThan = defaultDisableIfPlayerIsFartherThan;
            RefreshComponentsLists();
            // A forced update with all flags false turns every tracked component off and records
            // that off state, so a machine starts unpowered until the handler reports energy.
            ChangeComponentsStatuts(false, false, false, true);
            // Must be assigned before registering, because AddToRequester immediately calls
            // CheckEnergyStatus, which queries the water handler.
            waterHandler = Managers.GetManager<WaterHandler>();
            Managers.GetManager<RequireEnergyHandler>().AddToRequester(this);
        }

        /// <summary>
        /// Links the world object whose stored energy is zeroed when the machine is under water.
        /// Without it, the water check only affects components.
        /// </summary>
        public void SetWorldObjectForEnergy(WorldObject _worldObject)
        {
            worldObject = _worldObject;
        }

        /// <summary>
        /// Rescans the child hierarchy and replaces each list, so components added after Awake are
        /// picked up only when this is called again. GetComponentsInChildren without arguments
        /// skips inactive children.
        /// </summary>
        public void RefreshComponentsLists()
        {
            turnMoveComponents = new List<Turn_Move>(GetComponentsInChildren<Turn_Move>());
            lightComponents = new List<Light>(GetComponentsInChildren<Light>());
            audioSourceComponents = new List<AudioSource>(GetComponentsInChildren<AudioSource>());
            particlesComponents = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
            machineGrowerComponents = new List<MachineGrower>(GetComponentsInChildren<MachineGrower>());
            machineOutsideGrowerComponents = new List<MachineOutsideGrower>(GetComponentsInChildren<MachineOutsideGrower>());
            canvasComponents = new List<Canvas>(GetComponentsInChildren<Canvas>());
            machineGeneratorComponents = new List<MachineGenerator>(GetComponentsInChildren<MachineGenerator>());
            machineAutoCrafterComponents = new List<MachineAutoCrafter>(GetComponentsInChildren<MachineAutoCrafter>());
            machineDisintegratorComponents = new List<MachineDisintegrator>(GetComponentsInChildren<MachineDisintegrator>());
            machineGrowerIfLinkedGroupComponents = new List<MachineGrowerIfLinkedGroup>(GetComponentsInChildren<MachineGrowerIfLinkedGroup>());
            StoreEmissiveMaterials();
        }

        private void StoreEmissiveMaterials()
        {
            // Materials are deduplicated, so one shared by several renderers is stored once.
            originalEmissiveMaterial = new List<Material>();
            //Store emissive materials
            foreach (MeshRenderer meshRenderer in new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>()))
            {
                if (meshRenderer.sharedMaterials.Length > 0)
                {
                    foreach (Material material in meshRenderer.sharedMaterials)
                    {
                        if (material != null)
                        {
                            // Only materials whose emission keyword is currently on are tracked;
                            // the others are never toggled.
                            if (material.IsKeywordEnabled("_EMISSION"))
                            {
                                if (!originalEmissiveMaterial.Contains(material))
                                {
                                    originalEmissiveMaterial.Add(material);
                                    // The recorded status repeats the check just made, so every
                                    // entry added here is true.
                                    originalEmissiveMaterialStatus.Add(material.IsKeywordEnabled("_EMISSION"));
                                }
                            }
                        }
                    }
                }
            }
        }

        public void CheckEnergyStatus(bool _hasGlobalEnergy)
        {
            // These are resolved on first use and kept in the static fields. Until a player
            // controller exists, the method returns without changing anything.
            if (playerMainController == null)
                playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            if (worldUnitsHandler == null)
                worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            if (player == null && playerMainController != null)
                player = playerMainController.gameObject;
            if (player == null)
                return;

            bool isTooFar;
            // Example with the 30 default: a machine 31 units from the player is too far, so its
            // lights, particles, looping sounds, rotation and canvases turn off. Growers,
            // generators and crafters keep their energy, because their flag ignores distance.
            isTooFar = Vector3.Distance(transform.position, player.transform.position) > disableIfPlayerIsFurtherThan;
            // The point tested is two units above the pivot, and worksUnderWater overrides the
            // result.
            bool disableCauseUnderWater = waterHandler.IsUnderWater(transform.position + new Vector3(0, 2, 0)) && !worksUnderWater;
            if (disableCauseUnderWater)
            {
                if (worldObject != null)
                {
                    // Resetting units only when energy was non-zero limits ForceResetAllValues to
                    // the first check after submerging; later checks already find zero.
                    if (worldObject.GetEnergy() != 0)
                        worldUnitsHandler.ForceResetAllValues();
                    worldObject.SetEnergy(0f);
                }
            }
            ChangeComponentsStatuts(_hasGlobalEnergy, isTooFar, disableCauseUnderWater);
        }

        /// <summary>
        /// Re-runs the distance and water tests with the last energy flag, for callers that need a
        /// refresh between handler passes.
        /// </summary>
        public void CheckEnergyStatus()
        {
            CheckEnergyStatus(previousGlobalEnergy);
        }

        private void ChangeComponentsStatuts(bool _hasGlobalEnergy, bool _isTooFar, bool _disableCauseUnderWater, bool forceUpdate = false)
        {
            // forceUpdate bypasses this early return, which is how Awake applies the initial off
            // state.
            if (!forceUpdate && _hasGlobalEnergy == previousGlobalEnergy && _isTooFar == previousIsTooFar && _disableCauseUnderWater == previousDisableCauseUnderWater)  // No changes
                return;

            previousGlobalEnergy = _hasGlobalEnergy;
            previousIsTooFar = _isTooFar;
            previousDisableCauseUnderWater = _disableCauseUnderWater;

            foreach (Turn_Move turnMove in turnMoveComponents)
                turnMove.enabled = (_hasGlobalEnergy && !_isTooFar && !_disableCauseUnderWater);
            // Emission follows only the energy flag, so distance and water leave glowing materials
            // on.
            foreach (Material material in originalEmissiveMaterial)
            {
                if (material != null)
                {
                    if (_hasGlobalEnergy)
                        material.EnableKeyword("_EMISSION");
                    else
                        material.DisableKeyword("_EMISSION");
                }
            }
            foreach (Light light in lightComponents)
            {
                if (light != null)
                    light.enabled = _hasGlobalEnergy && !_isTooFar && !_disableCauseUnderWater;
            }
            foreach (ParticleSystem particle in particlesComponents)
            {
                if (particle != null)
                {
                    if ((_hasGlobalEnergy && !_isTooFar && !_disableCauseUnderWater))
                        particle.Play();
                    else
                        particle.Stop();
                }
            }
            foreach (AudioSource audioSource in audioSourceComponents)
            {
                if (audioSource != null)
                {
                    // Only looping sources are muted; one-shot sounds are left alone.
                    if (audioSource.loop)
                        audioSource.mute = (!_hasGlobalEnergy || _isTooFar || _disableCauseUnderWater);
                }
            }
            // Machines depend on energy and water only, not on distance, so they keep their energy
            // state when the player is far away.
            foreach (MachineGrower machine in machineGrowerComponents)
                machine.SetHasEnergy(_hasGlobalEnergy && !_disableCauseUnderWater);
            foreach (MachineOutsideGrower machine in machineOutsideGrowerComponents)
                machine.SetHasEnergy(_hasGlobalEnergy && !_disableCauseUnderWater);
            foreach (MachineGrowerIfLinkedGroup machine in machineGrowerIfLinkedGroupComponents)
                machine.SetHasEnergy(_hasGlobalEnergy && !_disableCauseUnderWater);
            foreach (MachineGenerator machine in machineGeneratorComponents)
                machine.SetHasEnergy(_hasGlobalEnergy && !_disableCauseUnderWater);
            foreach (MachineAutoCrafter machine in machineAutoCrafterComponents)
                machine.SetHasEnergy(_hasGlobalEnergy && !_disableCauseUnderWater);
            foreach (MachineDisintegrator machine in machineDisintegratorComponents)
                machine.SetHasEnergy(_hasGlobalEnergy && !_disableCauseUnderWater);
            if (!ignoreCanvas)
            {
                foreach (Canvas canvas in canvasComponents)
                {
                    canvas.gameObject.SetActive(_hasGlobalEnergy && !_disableCauseUnderWater && !_isTooFar);
                    // The canvas is switched back on straight after, so under a ConstructibleGhost
                    // parent every canvas ends up active regardless of the flags.
                    if (GetComponentInParent<ConstructibleGhost>() != null)
                        canvas.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Puts each tracked material's emission keyword back to its recorded state, because the
        /// keyword was changed on the shared material itself.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < originalEmissiveMaterial.Count; i++)
            {
                Material material = originalEmissiveMaterial[i];
                if (material != null)
                {
                    if (originalEmissiveMaterialStatus[i])
                        material.EnableKeyword("_EMISSION");
                    else
                        material.DisableKeyword("_EMISSION");
                }
            }
        }
    }
}
