/*
 * Assembles the player prefab in one CreatePrefab callback. It builds the children first: the
 * camera with the multitool, the hidden model with its own lights, and the name tag. The
 * components added afterwards can then be handed references to them. PlayerMainController is given
 * the objects to turn on, the objects to remove and the behaviours to strip when the instance is a
 * proxy. That last list is filled at the end because it needs the input, dispatcher, multitool,
 * aim and look components added above it. Several PlayerThirdPersonView fields are set by name
 * through Serialized.Set, and PlayerEmotesBuilder finishes that component. The helpers below build
 * the multitool, its three lights and single-component child objects.
 */
using System.Collections.Generic;
using SpaceCraft.Network.Utilities.ClientAuthority;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceCraft.Host
{
    // The player prefab that the NetworkManager spawns for each client: PlayerMainController with every Player*
    // component it fetches, the first-person camera holding the multitool, the model and the name tag.
    public static class PlayerPrefabBuilder
    {
        public static GameObject Build(GameAssets assets)
        {
            return UnityEngine.StandIn.Objects.CreatePrefab("Player", root =>
            {
                // Netcode needs a NetworkObject on a prefab used as NetworkConfig.PlayerPrefab.
                root.AddComponent<NetworkObject>();
                CharacterController controller = root.AddComponent<CharacterController>();
                controller.height = 1.8f;
                controller.radius = 0.4f;
                // With a height of 1.8 and its center at 0.9, the capsule spans 0.9 - 0.9 = 0 to
                // 0.9 + 0.9 = 1.8, so its bottom rests on the root's origin.
                controller.center = new Vector3(0, 0.9f, 0);
                controller.enabled = false; // enabled by PlayerMainController once the player is placed
                root.AddComponent<ClientNetworkTransform>();
                PlayerInput input = root.AddComponent<PlayerInput>();
                input.actions = assets.Controls.Asset;
                // PlayerInput uses the shared controls asset and starts on its "Player" action
                // map.
                input.defaultActionMap = "Player";

                GameObject cameraObject = new GameObject("Camera");
                cameraObject.transform.SetParent(root.transform, false);
                // Eye height is 1.6, which is 0.2 below the capsule top of 1.8 and the same value
                // given to PlayerMovable.PlayerHeight.
                cameraObject.transform.localPosition = new Vector3(0, 1.6f, 0);
                Camera camera = cameraObject.AddComponent<Camera>();
                cameraObject.AddComponent<AudioListener>();
                GameObject body = new GameObject("Body");
                // Body hangs under the camera, so the multitool turns and pitches with the view.
                body.transform.SetParent(cameraObject.transform, false);
                AddMultitool(body);

                GameObject model = new GameObject("Model");
                model.transform.SetParent(root.transform, false);
                model.SetActive(false); // the full body shows for the other players and in third person view
                Animator animator = model.AddComponent<Animator>();
                model.AddComponent<PlayerUpdateAnimator>();
                // This second MultiToolLight, with its own three lights, lives under Model. A
                // proxy turns Model on and removes Camera, and with it the first multitool, so
                // this is the light other players see.
                GameObject remoteLight = new GameObject("RemoteMultiToolLight");
                remoteLight.transform.SetParent(model.transform, false);
                AddLights(remoteLight.AddComponent<MultiToolLight>(), remoteLight);

                GameObject nameTag = new GameObject("NameTag");
                nameTag.transform.SetParent(root.transform, false);
                nameTag.transform.localPosition = new Vector3(0, 2.1f, 0);
                // The same text component feeds both _name and _nameMap.
                TextMeshProUGUI nameText = Ui.Text("Name", nameTag);

                PlayerMainController main = root.AddComponent<PlayerMainController>();
                main._name = nameText;
                main._nameMap = nameText;
                main._GOToActivateOnProxy = new List<GameObject> { model };
                // Removing Camera on a proxy also takes away its AudioListener and everything
                // parented under it.
                main._GOToRemoveOnProxy = new List<GameObject> { cameraObject };
                // Starts as an empty dictionary.
                main._joiningPlayersInventory = new SerializedDictionary<GroupData, int>();

                root.AddComponent<PlayerAnimations>().animator = animator;
                root.AddComponent<PlayerAimController>();
                root.AddComponent<PlayerMultitool>();
                root.AddComponent<PlayerBuilder>();
                root.AddComponent<PlayerEquipment>();
                PlayerGaugesHandler gauges = root.AddComponent<PlayerGaugesHandler>();
                gauges.startBreathMoreStage = assets.StageBreathMore;
                gauges.noNeedForOxygenStage = assets.StageBreathable;
                // The oxygen stages and the rebreather group are looked up from assets by key.
                // "Canister" below is looked up the same way.
                gauges.oxygenRebreatherGroupData = assets.Groups["Rebreather1"];
                root.AddComponent<PlayerBackpack>();
                root.AddComponent<PlayerCanAct>();
                PlayerAudio audio = root.AddComponent<PlayerAudio>();
                audio.soundContainerFootsteps = root.AddComponent<AudioSource>();
                audio.soundContainerRecolt = root.AddComponent<AudioSource>();
                audio.soundContainerConstruction = root.AddComponent<AudioSource>();
                audio.soundContainerPlayer = root.AddComponent<AudioSource>();
                audio.soundJetPack = root.AddComponent<AudioSource>();
                audio.recoltMixer = new UnityEngine.Audio.AudioMixer { name = "RecoltMixer" };
                PlayerStatus status = root.AddComponent<PlayerStatus>();
                status.canisterGroup = assets.Groups["Canister"];
                status.dyingSound = root.AddComponent<AudioSource>();
                PlayerLookable lookable = root.AddComponent<PlayerLookable>();
                // PlayerLookable pitches the camera transform, not the root, and MaxPitch 89 keeps
                // the view just short of straight up or down.
                lookable.m_Camera = cameraObject.transform;
                lookable.PitchSpeed = 100;
                lookable.TurnSpeed = 100;
                lookable.MaxPitch = 89;
                PlayerMovable movable = root.AddComponent<PlayerMovable>();
                movable.PlayerHeight = 1.6f;
                // This radius matches the CharacterController's 0.4.
                movable.PlayerRadius = 0.4f;
                movable.PlayerWeight = 1;
                movable.MoveSpeed = 5;
                movable.RunSpeed = 9;
                movable.MaximumFallVelocity = 20; // reached after 20 m of fall: PlayerFallDamage hurts from 25 m on
                movable.JumpImpulse = 5;
                PlayerParticles particles = root.AddComponent<PlayerParticles>();
                particles.rainParticles = AddChild<ParticleSystem>(root, "RainParticles");
                // The rain particles start inactive, while both dust systems are left active.
                particles.rainParticles.gameObject.SetActive(false);
                particles.dustParticles = AddChild<ParticleSystem>(root, "DustParticles");
                particles.dustParticlesFront = AddChild<ParticleSystem>(root, "DustParticlesFront");
                // The jetpack particle is a bare child GameObject with no component added here.
                particles.jetPackParticle = new GameObject("JetPackParticle");
                particles.jetPackParticle.transform.SetParent(root.transform, false);
                root.AddComponent<PlayerCameraShake>();
                root.AddComponent<PlayerVegetationAround>();
                root.AddComponent<PlayerView>();
                root.AddComponent<PlayerDirectEnvironment>();
                PlayerInputDispatcher dispatcher = root.AddComponent<PlayerInputDispatcher>();
                dispatcher.lookAction = assets.Controls.Reference("Look");
                dispatcher.runAction = assets.Controls.Reference("Run");
                dispatcher.jumpAction = assets.Controls.Reference("Jump");
                dispatcher.devSecretKey = assets.Controls.Reference("DevSecretKey");
                dispatcher.accessibilityKey = assets.Controls.Reference("AccessibilityKey");
                root.AddComponent<PlayerPerformances>().viewCamera = camera;
                // PlayerLarvaeAround is configured by MachineAssets.LarvaeAround from the same
                // assets.
                MachineAssets.LarvaeAround(root.AddComponent<PlayerLarvaeAround>(), assets);
                root.AddComponent<PlayerEffects>();
                PlayerShareState shareState = root.AddComponent<PlayerShareState>();
                root.AddComponent<PlayerUpdateVisualEquipment>();
                PlayerThirdPersonView thirdPerson = root.AddComponent<PlayerThirdPersonView>();
                Serialized.Set(thirdPerson, "_playerShareState", shareState);
                Serialized.Set(thirdPerson, "_playerCanAct", root.GetComponent<PlayerCanAct>());
                Serialized.Set(thirdPerson, "_playerGaugeHandler", gauges);
                Serialized.Set(thirdPerson, "_backAction", assets.Controls.Reference("CloseUi"));
                // _fullModel and _localAnimator are the Model child and its Animator, the same
                // Animator that PlayerAnimations holds. Model starts inactive on the local player.
                Serialized.Set(thirdPerson, "_fullModel", model);
                Serialized.Set(thirdPerson, "_localAnimator", animator);
                // Adds the camera brain, rig and emote inputs onto this same PlayerThirdPersonView
                // after its other fields are set.
                PlayerEmotesBuilder.Build(root, cameraObject, thirdPerson, assets.Controls);
                // Fall damage is 20; see the MaximumFallVelocity note above for the height it
                // applies from.
                root.AddComponent<PlayerFallDamage>().fallDamage = 20;
                root.AddComponent<PlayerActionController>();
                root.AddComponent<PlayerGroundRelation>();
                // Another machine's player: its own game reads its input and works its multitool and camera.
                main._ComponentsToRemoveOnProxy = new List<Behaviour> { input, dispatcher, root.GetComponent<PlayerMultitool>(), root.GetComponent<PlayerAimController>(), lookable };
            });
        }

        private static void AddMultitool(GameObject parent)
        {
            GameObject multitool = new GameObject("MultiTool");
            multitool.transform.SetParent(parent.transform, false);
            // From the Body origin at eye level, the offset is 0.3 right, 0.3 down and 0.5 forward
            // in camera space, which puts the tool at the lower right of the view.
            multitool.transform.localPosition = new Vector3(0.3f, -0.3f, 0.5f);

            MultiToolScreen screen = multitool.AddComponent<MultiToolScreen>();
            // The screen's illustration image, arrows and light node sit on a canvas under the
            // multitool, and each mode's illustration is an icon loaded by name.
            GameObject screenCanvas = Ui.Canvas("Screen", multitool);
            screen.imageContainer = Ui.Image("Illustration", screenCanvas);
            screen.illustrationDefault = GroupAssets.Icon("MultiToolDefault");
            screen.illustrationBuild = GroupAssets.Icon("MultiToolBuild");
            screen.illustrationLight = GroupAssets.Icon("MultiToolLight");
            screen.illustrationDeconstruct = GroupAssets.Icon("MultiToolDeconstruct");
            screen.arrowLeft = Ui.Node("ArrowLeft", screenCanvas);
            screen.arrowRight = Ui.Node("ArrowRight", screenCanvas);
            screen.lightContainer = Ui.Node("Light", screenCanvas);

            MultiToolMine mine = multitool.AddComponent<MultiToolMine>();
            mine.particlesRocks = AddChild<ParticleSystem>(multitool, "ParticlesRocks");
            mine.particlesRocks.gameObject.AddComponent<ParticleSystemRenderer>();
            mine.particlesRay = AddChild<ParticleSystem>(multitool, "ParticlesRay");
            mine.particlesImpact = AddChild<ParticleSystem>(multitool, "ParticlesImpact");
            mine.particlesCollider = new GameObject("ParticlesCollider");
            mine.particlesCollider.transform.SetParent(multitool.transform, false);
            // The particles collider object starts inactive.
            mine.particlesCollider.SetActive(false);

            AddLights(multitool.AddComponent<MultiToolLight>(), multitool);
        }

        private static void AddLights(MultiToolLight multiToolLight, GameObject parent)
        {
            // There are three tiers with intensities 2, 4 and 6, and each starts inactive, so none
            // shines until something activates its GameObject.
            multiToolLight.toolLightT1 = AddLight(parent, "LightT1", 2);
            multiToolLight.toolLightT2 = AddLight(parent, "LightT2", 4);
            multiToolLight.toolLightT3 = AddLight(parent, "LightT3", 6);
        }

        private static GameObject AddLight(GameObject parent, string name, float intensity)
        {
            Light light = AddChild<Light>(parent, name);
            light.intensity = intensity;
            light.gameObject.SetActive(false);
            // Returns the GameObject, not the Light, because the MultiToolLight fields are
            // assigned GameObjects.
            return light.gameObject;
        }

        private static T AddChild<T>(GameObject parent, string name) where T : Component
        {
            GameObject child = new GameObject(name);
            // With worldPositionStays false, the child keeps its default local values, so it sits
            // at the parent's origin with no rotation and unit scale.
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }
    }
}
