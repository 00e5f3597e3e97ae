/*
 * Lets the player open a craft window from a machine, and plays the visual and audio craft effect
 * at the spawn point. OnAction can first check asynchronously whether the spawn point is occupied.
 * OpenCraftWindow passes this crafter to the window, which can read the identifier, time, spawn
 * position and rotation. CraftAnimation sends the craft to the server through ConstructibleProxy
 * and plays a dissolving copy of the item only for a nearby local player.
 */
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft {
public class ActionCrafter : Actionnable {
    public GameObject craftSpawn;
    public AudioSource audioOnCraft;
    public System.Collections.Generic.List<ParticleSystem> particlesOnCraft;
    public DataConfig.CraftableIn craftableIdentifier;
    
    /// <summary>
    /// When true, OnAction asks the world whether an object already sits at craftSpawn and refuses
    /// to open the window if one does.
    /// </summary>
    public bool cantCraftIfSpawnContainsObject = false;
    /// <summary>
    /// Passed inverted to the craft window, so true opens the window with crafting turned off.
    /// </summary>
    public bool cantCraft = false;
    public bool orientCraftedObjects = false;

    public string titleLocalizationId;
    public string hoverLocalizationId;
    
    private static PlayerMultitool playerMultitool;
    
    public float craftTime = 1.5f;
    public bool rotate = true;
    public float craftAnimationDistance = 10;
    
    private string hoverFinalId;

    /// <summary>
    /// An empty or null hoverLocalizationId falls back to "UI_Craft". The hover text and its
    /// cleanup then use the same code.
    /// </summary>
    public override void Start() {
        base.Start();
        hoverFinalId = (hoverLocalizationId == "" || hoverLocalizationId == null) ? "UI_Craft" : hoverLocalizationId;
    }
    
    public override void OnAction() {
        playerMultitool = playerMultitool != null ? playerMultitool : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool();
        if (playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct) {
            return;
        }

        if (cantCraftIfSpawnContainsObject) {
            // The result arrives in a callback, so the window opens later and only when no object
            // is found. Otherwise the player sees the contains-object message.
            WorldObjectsHandler.Instance.HasWorldObjectAtPosition(craftSpawn.transform.position, result => {
                if (result) {
                    _hudHandler.DisplayCursorText("UI_craft_contains_object", 0, "", "");
                } else {
                    OpenCraftWindow();
                }
            });
        }  else {
            OpenCraftWindow();
        }
    }

    public override void OnHover() {
        if (!GamepadConfig.Instance.GetIsUsingController()) {
            _hudHandler.DisplayCursorText(hoverFinalId, 0, "", "");
        }
        GamepadConfig.Instance.SetGamepadHintButtonVisible("Craft", true);
        base.OnHover();
    }

    public override void OnHoverOut() {
        OnDestroy();
        base.OnHoverOut();
    }

    private void OnDestroy() {
        _hudHandler.CleanCursorTextIfCode(hoverFinalId);
        if (GamepadConfig.Instance != null) {
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Craft", false);
        }
    }

    public DataConfig.CraftableIn GetCrafterIdentifier() {
        return craftableIdentifier;
    }

    public float GetCraftTime() {
        return craftTime;
    }

    public Vector3 GetSpawnPosition() {
        return craftSpawn.transform.position;
    }

    public Quaternion GetSpawnRotation() {
        // Crafted objects take the spawn's rotation only when orientCraftedObjects is set.
        // Otherwise they use the identity rotation.
        return orientCraftedObjects ?craftSpawn.transform.rotation : Quaternion.identity;
    }

    public void PlayCraftSound() {
        if (audioOnCraft != null) {
            audioOnCraft.Play();
        }
    }
    
    /// <summary>
    /// With dispatchToServer true, the group's stableHashCode is sent through the parent
    /// ConstructibleProxy. The local animation then runs only if the active player is closer than
    /// craftAnimationDistance. For example, with the default of 10, a player 12 units away sees
    /// nothing.
    /// </summary>
    public void CraftAnimation(GroupItem groupItem, bool dispatchToServer = true) {
        if (dispatchToServer) {
            GetComponentInParent<ConstructibleProxy>().StartCraftAnimation(groupItem.stableHashCode);    
        }
        
        PlayerMainController activePlayer = Managers.GetManager<PlayersManager>().GetActivePlayerController();
        if (activePlayer != null && math.distance(activePlayer.transform.position, transform.position) < craftAnimationDistance) {
            GameObject animated = Instantiate(groupItem.GetAssociatedGameObject());
            if (Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft() && Application.isEditor) {
                // These assignments overwrite the field itself. Later calls to GetCraftTime and
                // the Destroy delay below use the new value.
                craftTime = 1;
            }
            if (GameConfig.IsTrailerBuild) {
                craftTime = 7;
            }
            
            GameObjects.RemoveCollidersOnChildren(animated);
            GameObjects.RemoveParticlesOnChildren(animated);
            GameObjects.SetKinematicOnChildren(animated, true);
            Material newMaterial = Managers.GetManager<VisualsResourcesHandler>().GetConstructionMaterial();
            // The dissolve rate scales inversely with craftTime. A craftTime of 1.5 gives about
            // -0.0067, and a craftTime of 7 gives about -0.0014, so a longer craft dissolves more
            // slowly.
            animated.AddComponent<GhostFx>().StartDisolveAnimation(-0.01f/craftTime, 0.55f, newMaterial);
            
            foreach (ParticleSystem particle in particlesOnCraft) {
                particle.Play();
            }
            
            Vector3 size = craftSpawn.GetComponent<Renderer>().bounds.size;

            // The copy is placed half the spawn renderer's height below the spawn transform's
            // position and is parented to the spawn so that it follows it.
            animated.transform.position = craftSpawn.transform.position - new Vector3(0, size.y / 2f, 0);
            animated.transform.SetParent(craftSpawn.transform);

            if (this.rotate) {
                Turn_Move turn = animated.AddComponent<Turn_Move>();
                turn.TurnY = 180f;
                turn.World = true;
            }

            PlayCraftSound();
            // The animated copy is removed after craftTime seconds, so the effect lasts exactly as
            // long as the craft time in use.
            Destroy(animated, craftTime);
        }
    }
    
    /// <summary>
    /// The window title comes from titleLocalizationId. crafting is disabled inside the window when
    /// cantCraft is set.
    /// </summary>
    private void OpenCraftWindow() {
        UiWindowCraft window = (UiWindowCraft)Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Craft);
        window.SetCrafter(this, !cantCraft);
        window.ChangeTitle(Localization.GetLocalizedString(titleLocalizationId));
    }
}
}
