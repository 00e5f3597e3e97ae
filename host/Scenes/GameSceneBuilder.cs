using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;

namespace SpaceCraft.Host
{
    // The game scene (GameConfig.mainSceneName): SessionController with the NetworkManager prefab, the managers'
    // GameObject (every manager Managers.GetManager is asked for on the session's path), the networked singletons,
    // the sun and the environment volumes, an EventSystem and the HUD.
    public class GameSceneBuilder
    {
        private readonly GameAssets _assets;

        public GameSceneBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public static string SceneName => GameConfig.mainSceneName;

        public void Build(Scene scene)
        {
            GamepadConfigBuilder.EventSystem(_assets.Controls);

            GameObject sun = new GameObject("Sun");
            sun.transform.rotation = Quaternion.Euler(50, -30, 0);
            Light sunLight = sun.AddComponent<Light>();

            HudBuilder hud = new HudBuilder(_assets);
            hud.Build();

            BuildManagers(sunLight, hud.LoadingScreen);
            BuildNetworkSingletons();

            SessionController session = new GameObject("SessionController").AddComponent<SessionController>();
            session.NetworkManagerPrefab = _assets.NetworkManagerPrefab;
        }

        private void BuildManagers(Light sunLight, GameObject loadingScreen)
        {
            GameObject managers = new GameObject("Managers");
            managers.AddComponent<NetworkObject>();

            managers.AddComponent<PlayersManager>();
            PlanetLoader planetLoader = managers.AddComponent<PlanetLoader>();
            planetLoader.planetList = _assets.PlanetList;
            planetLoader.loadingScreen = loadingScreen;
            managers.AddComponent<PlanetNetworkLoader>();

            managers.AddComponent<WorldUnitsHandler>();
            GameSettingsHandler settings = managers.AddComponent<GameSettingsHandler>();
            settings.groupsExtractors = new List<GroupData> { _assets.Groups["OreExtractor1"] };
            settings.groupDrones = new List<GroupData> { _assets.Groups["DroneStation1"], _assets.Groups["Drone1"] };
            settings.groupAutocrafter = _assets.Groups["AutoCrafter1"];
            settings.groupTeleporters = _assets.Groups["Teleporter1"];
            settings.groupSpaceTrading = _assets.Groups["TradePlatform1"];
            managers.AddComponent<StoryEventsHandler>().eventsTryEveryHour = 2;
            TerraformStagesHandler stages = managers.AddComponent<TerraformStagesHandler>();
            stages.allGlobalTerraStage = new List<TerraformStage>(_assets.TerraformStages);
            stages.updateInterval = 1;
            managers.AddComponent<WaterHandler>().waterTerraformStage = _assets.StageLiquidWater;

            TerrainPerformanceHandler terrainPerformance = managers.AddComponent<TerrainPerformanceHandler>();
            terrainPerformance.pixelError = 5;
            terrainPerformance.frustrumUpdateInterval = 1;
            terrainPerformance.pixelErrorUpdateInterval = 1;
            managers.AddComponent<PerformancersManager>();
            MeshOccluderHandler occluders = managers.AddComponent<MeshOccluderHandler>();
            occluders.distanceBeforeCheck = 5;
            occluders.isWorking = true;

            EnvironmentUpdater environment = managers.AddComponent<EnvironmentUpdater>();
            environment.mainLight = sunLight;
            environment.gameSkyBoxMaterial = new Material(Shader.Find("Skybox/Procedural"));
            GameObject probe = new GameObject("ReflectionProbe");
            probe.transform.SetParent(managers.transform, false);
            environment.probeUpdater = probe.AddComponent<ReflectionProbeUpdater>();
            environment.probeUpdater.reflectionProbe = probe.AddComponent<ReflectionProbe>();
            environment.globalVolume = Volume(managers, "GlobalVolume");
            environment.insideVolume = Volume(managers, "InsideVolume").profile;
            EnvironmentGlobalValues globalValues = managers.AddComponent<EnvironmentGlobalValues>();
            globalValues.updateTimer = 1;
            globalValues.blueSkyTerraformStage = _assets.StageBlueSky;
            managers.AddComponent<EnvironmentDayNightCycle>();
            TerrainVisualsHandler terrainVisuals = managers.AddComponent<TerrainVisualsHandler>();
            terrainVisuals.terrainMossUpdater = managers.AddComponent<TerrainMossUpdater>();
            terrainVisuals.terrainMossUpdater.terrainVisualsHandler = terrainVisuals;
            terrainVisuals.terrainMossUpdater.startMossTerraStage = _assets.StageMoss;
            terrainVisuals.terrainMossUpdater.endMossTerraStage = _assets.StageFlowers;
            managers.AddComponent<TerraformationEvolutionnersHandler>();
            MeteoSendInSpace sendInSpace = managers.AddComponent<MeteoSendInSpace>();
            sendInSpace.groupsData = new List<GroupData> { _assets.Groups["RocketOxygen1"], _assets.Groups["RocketMap1"], _assets.Groups["RocketMap2"], _assets.Groups["RocketInformations1"] };
            sendInSpace.meteoEvents = sendInSpace.groupsData.ConvertAll(rocket => _assets.Planet.meteoEvents[2]);
            MeteoHandler meteo = managers.AddComponent<MeteoHandler>();
            meteo.updateTimer = 1;
            meteo.tryToLaunchEventEvery = 600;
            meteo.eventChanceOnOneHundred = 20;
            GameObject meteoAudio = new GameObject("MeteoSound");
            meteoAudio.transform.SetParent(managers.transform, false);
            meteo.meteoSound = meteoAudio.AddComponent<MeteoSound>();
            meteo.meteoSound.meteoAudioSource = meteoAudio.AddComponent<AudioSource>();
            meteo.meteoSound.meteoAudioSource.loop = true;
            managers.AddComponent<AsteroidsHandler>();
            managers.AddComponent<AsteroidsImpactHandler>();
            managers.AddComponent<WorldInstanceGenerator>().instanceScenesData = InstancePrefabs.InstanceScenes(_assets);
            managers.AddComponent<WorldInstanceHandler>().positionToInstantiate = InstancePrefabs.InstancesPlace(managers);
            InstancePrefabs.SetLoot(managers.AddComponent<InventoryLootHandler>(), _assets);
            managers.AddComponent<LogisticManager>().droneStationGroup = _assets.Groups["DroneStation1"];
            managers.AddComponent<RequireEnergyHandler>();
            PlanetVisualsBuilder.AddToManagers(managers, _assets);

            managers.AddComponent<AudioSource>();
            managers.AddComponent<MusicsHandler>();
            GameObject uiAudio = new GameObject("UiAudio");
            uiAudio.transform.SetParent(managers.transform, false);
            GlobalAudioHandler globalAudio = managers.AddComponent<GlobalAudioHandler>();
            Serialized.Set(globalAudio, "_audioSource", uiAudio.AddComponent<AudioSource>());
            managers.AddComponent<AudioResourcesHandler>();
            VisualsResourcesHandler visuals = managers.AddComponent<VisualsResourcesHandler>();
            InventoryPrefabs.SetVisuals(visuals);
            LogisticPrefabs.AddLogisticSelector(visuals.inventoryDisplayer, _assets.Controls);
            GeneticsPrefabs.SetVisuals(visuals);
            visuals.portalTunnel = InstancePrefabs.PortalTunnel();
            ConstructionPrefabs.SetPanels(managers.AddComponent<PanelsResources>(), _assets);
            UnlockingHandler unlocking = managers.AddComponent<UnlockingHandler>();
            unlocking.unlockingData = _assets.UnlockingData;
            unlocking.bluePrintChipGroupData = _assets.Groups["BlueprintT1"];
            unlocking.audioOnDecode = uiAudio.GetComponent<AudioSource>();
            new ProgressHudBuilder(_assets).AddManagers(managers);
        }

        private void BuildNetworkSingletons()
        {
            GameObject handlers = new GameObject("NetworkHandlers");
            handlers.AddComponent<NetworkObject>();
            WorldObjectsHandler worldObjects = handlers.AddComponent<WorldObjectsHandler>();
            Serialized.Set(worldObjects, "_groupNetworkContainer", _assets.NetworkContainer);
            Serialized.Set(worldObjects, "_groupNetworkContainerStatic", _assets.NetworkContainerStatic);
            Serialized.Set(worldObjects, "_groupNetworkContainerWithInventory", _assets.NetworkContainerWithInventory);
            handlers.AddComponent<InventoriesHandler>();
            handlers.AddComponent<TokensHandler>();
            handlers.AddComponent<UnlockedGroupsHandler>();
            ProceduralInstancesHandler instances = handlers.AddComponent<ProceduralInstancesHandler>();
            Serialized.Set(instances, "_proceduralInstanceGeneratorGroup", _assets.Groups["ProceduralInstanceGenerator"]);
            InstancePrefabs.SetGenerators(instances, _assets);
            GeneticTraitHandler geneticTraits = handlers.AddComponent<GeneticTraitHandler>();
            geneticTraits.groupOfGeneticTrait = _assets.Groups["GeneticTrait"];
            geneticTraits.groupOfDNASequence = _assets.Groups["DNASequence"];
            Serialized.Set(handlers.AddComponent<WorldAnimalSpawnerHandler>(), "_spawner", WildAnimalPrefabs.Herd(_assets.Groups["WildAnimalSpawner"]));
            handlers.AddComponent<MessagesHandler>().defaultReceivedMessages = new List<MessageData> { _assets.Progress.MessageWelcome };
            handlers.AddComponent<ChatHandler>();
            Serialized.Set(handlers.AddComponent<PlayersDataManager>(), "_playerMapMarker", MapPrefabs.PlayerMarker());
        }

        private static Volume Volume(GameObject parent, string name)
        {
            GameObject volumeObject = new GameObject(name);
            volumeObject.transform.SetParent(parent.transform, false);
            Volume volume = volumeObject.AddComponent<Volume>();
            volume.profile = ScriptableObject.CreateInstance<VolumeProfile>();
            volume.profile.Add<ColorAdjustments>();
            return volume;
        }
    }
}
