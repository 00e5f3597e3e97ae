/*
 * Builds the game's data in code. Create makes a fresh GameAssets and fills it in a fixed order:
 * the terraform stages first, then the groups, the planet, the unlocking data and the progress,
 * logistics, animal, map and visuals builders, then the settings presets and the network
 * containers, and last the player and network manager prefabs. Groups is the registry every
 * builder adds to through Add and reads through Item, so a builder can look up only ids added
 * before it runs. StaticAvailableObjects is made at the end of CreateGroups from the groups known
 * then, and later Add calls append to it, so both keep the same groups.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The game's assets, made in code (Unity keeps them as asset files): the groups with their prefabs, the planet
    // with its terraform stages, the input actions and the prefabs the scenes point at. Made anew for each start.
    public class GameAssets
    {
        /// <summary>
        /// Settings gives each preset PlanetId as its planet, and CreatePlanet names and ids the
        /// two planets with these constants.
        /// </summary>
        public const string PlanetId = "Prime";
        public const string DlcPlanetId = "Humble";

        /// <summary>
        /// Made first in Create because CreateGroups hands it to the portal generator's prefab.
        /// </summary>
        public PlayerControls Controls { get; private set; }

        /// <summary>
        /// Keyed by group id; Add uses Dictionary.Add, so a second group with an id already present
        /// throws ArgumentException.
        /// </summary>
        public Dictionary<string, GroupData> Groups { get; } = new Dictionary<string, GroupData>();

        /// <summary>
        /// Null until the end of CreateGroups; Add skips it until then through the null-conditional
        /// call.
        /// </summary>
        public StaticAvailableObjects StaticAvailableObjects { get; private set; }

        /// <summary>
        /// Filled by Stage in call order, so the list runs from TerraStart at 0 up to
        /// BreathableAtmosphere.
        /// </summary>
        public List<TerraformStage> TerraformStages { get; } = new List<TerraformStage>();

        /// <summary>
        /// The named stages are those other data is bound to: CreatePlanet, for one, ends the
        /// Sandstorm and the PrimeDust track at StageBlueSky and starts rain at StageRainStart.
        /// </summary>
        public TerraformStage StageBlueSky { get; private set; }

        public TerraformStage StageRainStart { get; private set; }

        public TerraformStage StageLiquidWater { get; private set; }

        public TerraformStage StageMoss { get; private set; }

        public TerraformStage StageFlowers { get; private set; }

        public TerraformStage StageBreathMore { get; private set; }

        public TerraformStage StageBreathable { get; private set; }

        /// <summary>
        /// Set by CreatePlanet, which runs after CreateGroups, so the builders called from
        /// CreateGroups can't use it; the logistics and animal builders that run later fill in its
        /// lists.
        /// </summary>
        public PlanetData Planet { get; private set; }

        /// <summary>
        /// Listed in PlanetList beside Planet, and the trade builder limits an ore to it.
        /// </summary>
        public PlanetData DlcPlanet { get; private set; }

        // The planet's ground texture layer (terrain tiles use it; it is mossed as terraformation goes on).
        public TerrainLayer Sand { get; private set; }

        public PlanetList PlanetList { get; private set; }

        public UnlockingData UnlockingData { get; private set; }

        public ProgressAssets Progress { get; private set; }

        public LogisticsAssets Logistics { get; private set; }

        public PlanetVisualsAssets Visuals { get; private set; }

        // The new-game settings presets (GameSettingsPreset assets), in the order of DataConfig.GameSettingMode.
        public List<JsonableGameState> GameSettingsPresets { get; } = new List<JsonableGameState>();

        // The ores WorldRandomizer swaps in a game with random ores (each one's prefab is also a rock to mine).
        public List<GroupData> Ores { get; private set; }

        /// <summary>
        /// Built last in Create because its builder takes the whole GameAssets.
        /// </summary>
        public GameObject PlayerPrefab { get; private set; }

        /// <summary>
        /// Built from PlayerPrefab, so it has to follow it.
        /// </summary>
        public GameObject NetworkManagerPrefab { get; private set; }

        /// <summary>
        /// The three network containers differ only in the two flags passed to
        /// WorldPrefabs.NetworkContainer.
        /// </summary>
        public GameObject NetworkContainer { get; private set; }

        public GameObject NetworkContainerStatic { get; private set; }

        public GameObject NetworkContainerWithInventory { get; private set; }

        public static GameAssets Create()
        {
            GameAssets assets = new GameAssets();
            assets.Controls = new PlayerControls();
            // Stages come before the planet because CreatePlanet's music and weather point at
            // StageBlueSky and StageRainStart.
            assets.CreateStages();
            // Groups come before the planet because the meteor shower is built from Item("Iron")
            // and Item("Cobalt").
            assets.CreateGroups();
            assets.CreatePlanet();
            assets.UnlockingData = ScriptableObject.CreateInstance<UnlockingData>();
            assets.UnlockingData.name = "UnlockingData";
            assets.Progress = ProgressAssets.Create(assets);
            // LogisticsAssets reads Planet and DlcPlanet, so it has to follow CreatePlanet.
            assets.Logistics = LogisticsAssets.Create(assets);
            AnimalAssets.Create(assets);
            MapAssets.Create(assets);
            assets.Visuals = PlanetVisualsAssets.Create(assets);
            // Presets go in as Chill, Standard, Intense, Hardcore, Creative; the last argument is
            // the gauge drain, e.g. 0.8 on Chill against Standard's 1 and Hardcore's 2.
            assets.GameSettingsPresets.Add(Settings("Chill", DataConfig.GameSettingMode.Chill, DataConfig.GameSettingDyingConsequences.NoConsequences, 0.8));
            assets.GameSettingsPresets.Add(Settings("Standard", DataConfig.GameSettingMode.Standard, DataConfig.GameSettingDyingConsequences.DropSomeItems, 1));
            assets.GameSettingsPresets.Add(Settings("Intense", DataConfig.GameSettingMode.Intense, DataConfig.GameSettingDyingConsequences.DropAllItems, 1.5));
            assets.GameSettingsPresets.Add(Settings("Hardcore", DataConfig.GameSettingMode.Hardcore, DataConfig.GameSettingDyingConsequences.DeleteSaveFile, 2));
            // Creative has no gauge drain (0) and, set just below, free crafting with everything
            // unlocked.
            JsonableGameState creative = Settings("Creative", DataConfig.GameSettingMode.Creative, DataConfig.GameSettingDyingConsequences.NoConsequences, 0);
            creative.freeCraft = true;
            creative.unlockedEverything = true;
            assets.GameSettingsPresets.Add(creative);
            assets.NetworkContainer = WorldPrefabs.NetworkContainer("GroupNetworkContainer", true, false);
            assets.NetworkContainerStatic = WorldPrefabs.NetworkContainer("GroupNetworkContainerStatic", false, false);
            assets.NetworkContainerWithInventory = WorldPrefabs.NetworkContainer("GroupNetworkContainerWithInventory", false, true);
            assets.PlayerPrefab = PlayerPrefabBuilder.Build(assets);
            assets.NetworkManagerPrefab = NetworkManagerPrefabBuilder.Build(assets.PlayerPrefab);
            return assets;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id not yet added, and InvalidCastException when the
        /// group under that id is not a GroupDataItem.
        /// </summary>
        public GroupDataItem Item(string id)
        {
            return (GroupDataItem)Groups[id];
        }

        /// <summary>
        /// Start values are terraformation amounts in rising order, from 0 for TerraStart up to
        /// 2,600,000,000 for a breathable atmosphere.
        /// </summary>
        private void CreateStages()
        {
            Stage("TerraStart", 0);
            StageBlueSky = Stage("BlueSky", 175000);
            Stage("Clouds", 350000);
            StageRainStart = Stage("Rain", 875000);
            StageLiquidWater = Stage("LiquidWater", 3000000);
            StageMoss = Stage("Moss", 50000000);
            StageFlowers = Stage("Flowers", 300000000);
            StageBreathMore = Stage("ThinAtmosphere", 1000000000);
            StageBreathable = Stage("BreathableAtmosphere", 2600000000);
        }

        /// <summary>
        /// The stage's fields are written by name through Serialized.Set, and each stage is
        /// appended to TerraformStages.
        /// </summary>
        private TerraformStage Stage(string id, float startValue)
        {
            TerraformStage stage = ScriptableObject.CreateInstance<TerraformStage>();
            stage.name = id;
            Serialized.Set(stage, "id", id);
            Serialized.Set(stage, "unitType", DataConfig.WorldUnitType.Terraformation);
            Serialized.Set(stage, "startValue", startValue);
            Serialized.Set(stage, "icon", GroupAssets.Icon(id));
            TerraformStages.Add(stage);
            return stage;
        }

        /// <summary>
        /// Order matters: ingredients are added before the groups whose recipes use them, and each
        /// builder called below looks up ids added above it.
        /// </summary>
        private void CreateGroups()
        {
            GroupDataItem iron = Add(GroupAssets.Item("Iron", WorldPrefabs.Item("Iron")));
            GroupDataItem cobalt = Add(GroupAssets.Item("Cobalt", WorldPrefabs.Item("Cobalt")));
            GroupDataItem silicon = Add(GroupAssets.Item("Silicon", WorldPrefabs.Item("Silicon")));

            GroupDataItem water = Add(GroupAssets.Item("WaterBottle1", WorldPrefabs.Item("WaterBottle1")));
            water.usableType = DataConfig.UsableType.Drinkable;
            water.value = 30;
            // WithRecipe changes the object Add already stored, so setting the recipe after Add is
            // enough.
            GroupAssets.WithRecipe(water, silicon);
            GroupDataItem oxygen = Add(GroupAssets.Item("OxygenCapsule1", WorldPrefabs.Item("OxygenCapsule1")));
            oxygen.usableType = DataConfig.UsableType.Breathable;
            oxygen.value = 30;
            GroupAssets.WithRecipe(oxygen, silicon);

            GroupDataItem vegetable = Add(GroupAssets.Item("Vegetable0Growable", WorldPrefabs.Item("Vegetable0Growable")));
            vegetable.usableType = DataConfig.UsableType.Eatable;
            vegetable.itemCategory = DataConfig.ItemCategory.Food;
            vegetable.value = 10;
            GroupDataItem seed = Add(GroupAssets.Item("Vegetable0Seed", WorldPrefabs.Item("Vegetable0Seed"), DataConfig.ItemCategory.SeedVegetable));
            // The seed points at the vegetable group, so the vegetable is made first.
            seed.growableGroup = vegetable;

            GroupDataItem backpack = Add(GroupAssets.Item("Backpack1", WorldPrefabs.Item("Backpack1"), DataConfig.ItemCategory.Equipment));
            backpack.equipableType = DataConfig.EquipableType.BackpackIncrease;
            backpack.value = 4;
            GroupAssets.WithRecipe(backpack, iron, iron);
            GroupDataItem oxygenTank = Add(GroupAssets.Item("OxygenTank1", WorldPrefabs.Item("OxygenTank1"), DataConfig.ItemCategory.Equipment));
            oxygenTank.equipableType = DataConfig.EquipableType.OxygenTank;
            oxygenTank.value = 25;
            GroupAssets.WithRecipe(oxygenTank, iron, cobalt);

            Add(GroupAssets.Item("BlueprintT1", WorldPrefabs.Item("BlueprintT1")));
            // The trait and the DNA sequence go through GroupAssets.Internal, which hides them
            // from the logistics selector.
            GroupAssets.Internal(Add(GroupAssets.Item("GeneticTrait", WorldPrefabs.Item("GeneticTrait"), DataConfig.ItemCategory.GeneticTrait)));
            GroupDataItem dnaSequence = GroupAssets.Internal(Add(GroupAssets.Item("DNASequence", WorldPrefabs.Item("DNASequence"), DataConfig.ItemCategory.DNASequence)));
            dnaSequence.inventorySize = 8;

            // The escape pod has Null as its category and no recipe.
            Add(GroupAssets.Constructible(GameConfig.groupIdForEscapePod, BuildingPrefabs.EscapePod(), DataConfig.GroupCategory.Null));
            GroupDataConstructible container = Add(GroupAssets.Constructible("Container1", BuildingPrefabs.Container(), DataConfig.GroupCategory.BaseBuilding, iron, iron));
            container.inventorySize = 16;
            Add(GroupAssets.Constructible("CraftStation1", BuildingPrefabs.CraftStation(), DataConfig.GroupCategory.BaseBuilding, iron, silicon));
            GroupDataConstructible generator = Add(GroupAssets.Constructible("EnergyGenerator1", BuildingPrefabs.EnergyGenerator(), DataConfig.GroupCategory.Machines, iron));
            generator.unitGenerationEnergy = 1.2f;
            GroupDataConstructible extractor = Add(GroupAssets.Constructible("OreExtractor1", BuildingPrefabs.OreExtractor(iron, cobalt, silicon), DataConfig.GroupCategory.Machines, iron, cobalt, silicon));
            extractor.inventorySize = 12;
            // A negative value means the machine draws energy, set against the generator's
            // positive 1.2.
            extractor.unitGenerationEnergy = -0.5f;
            GroupDataConstructible heater = Add(GroupAssets.Constructible("Heater1", BuildingPrefabs.Heater(), DataConfig.GroupCategory.Machines, iron, cobalt));
            heater.unitGenerationHeat = 0.3f;
            heater.unitGenerationEnergy = -1f;
            GroupDataConstructible vegetube = Add(GroupAssets.Constructible("Vegetube1", BuildingPrefabs.Vegetube(), DataConfig.GroupCategory.Biomass, iron, silicon));
            vegetube.inventorySize = 1;
            vegetube.unitGenerationPlants = 0.2f;
            vegetube.unitGenerationEnergy = -0.3f;
            vegetube.unitGenerationOxygen = 0.15f;
            GroupDataConstructible drill = Add(GroupAssets.Constructible("Drill1", TerraformPrefabs.Drill(), DataConfig.GroupCategory.Machines, iron, cobalt));
            drill.unitGenerationPressure = 0.2f;
            drill.unitGenerationEnergy = -0.5f;
            Add(GroupAssets.Constructible("ScreenTerraStage", TerraformPrefabs.TerraformationScreen(), DataConfig.GroupCategory.Screens, iron));
            Add(GroupAssets.Constructible("ScreenTerraformation", TerraformPrefabs.TerraformationLevelsScreen(), DataConfig.GroupCategory.Screens, iron));

            // PlayerItems gets the dictionary itself rather than Add; its groups still reach
            // StaticAvailableObjects, which is built from Groups.Values at the end of this method.
            PlayerItems.Create(Groups, iron, silicon);

            Add(GroupAssets.Constructible("Sign", SignalPrefabs.Sign(), DataConfig.GroupCategory.BaseBuilding, iron));
            Add(GroupAssets.Constructible("Lamp1", SignalPrefabs.Lamp(), DataConfig.GroupCategory.BaseBuilding, iron, silicon));
            Add(GroupAssets.Constructible("Teleporter1", SignalPrefabs.Teleporter(), DataConfig.GroupCategory.Machines, iron, cobalt, silicon));
            Add(GroupAssets.Constructible("Beacon1", SignalPrefabs.Beacon(), DataConfig.GroupCategory.BaseBuilding, iron, silicon));
            Add(GroupAssets.Constructible("PortalGenerator1", InstancePrefabs.PortalGenerator(Controls), DataConfig.GroupCategory.Machines, iron, cobalt, silicon));
            // No prefab is given for this group.
            Add(GroupAssets.Constructible("ProceduralInstanceGenerator", null, DataConfig.GroupCategory.Null));

            CraftAssets.Add(this);
            BuildAssets.Add(this);
            MachineAssets.Create(this);
            VehicleAssets.Create(this);
            Add(InstancePrefabs.WreckContainer(this));
            Add(InstancePrefabs.WreckSocket());
            Add(InstancePrefabs.WreckPiece(this));
            // Titanium and Iridium must be in Groups by this line, or Item throws, so they come
            // from one of the builders called above.
            Ores = WorldPrefabs.MinableOres(iron, cobalt, silicon, Item("Titanium"), Item("Iridium"));

            StaticAvailableObjects = ScriptableObject.CreateInstance<StaticAvailableObjects>();
            StaticAvailableObjects.name = "StaticAvailableObjects";
            // Copies the groups present now; after this, Add appends each new group as well.
            StaticAvailableObjects.groupsData = new List<GroupData>(Groups.Values);
        }

        // A group of the game's data; once the static data holds the groups, it too.
        public T Add<T>(T group) where T : GroupData
        {
            // A duplicate id throws before the group is appended to the static data, so the two
            // collections stay in step.
            Groups.Add(group.id, group);
            StaticAvailableObjects?.groupsData.Add(group);
            return group;
        }

        private void CreatePlanet()
        {
            // The same layer is the only entry in the planet's layersToMoss below.
            Sand = new TerrainLayer();
            Sand.name = "Sand";
            Planet = ScriptableObject.CreateInstance<PlanetData>();
            Planet.name = PlanetId;
            Planet.id = PlanetId;
            Planet.sceneName = PlanetSceneBuilder.SceneName;
            Planet.showInBuild = true;
            // "Standard" spawns at PlanetSceneBuilder.SpawnPoint turned 90° about the y axis;
            // "Easy" spawns 40 units further along x with no rotation.
            Planet.spawnPositions = new[]
            {
                new PlanetData.SpawnPositions
                {
                    id = "Standard",
                    positions = new List<PositionAndRotation>
                    {
                        new PositionAndRotation { position = PlanetSceneBuilder.SpawnPoint, rotation = Quaternion.Euler(0, 90, 0) }
                    }
                },
                new PlanetData.SpawnPositions
                {
                    id = "Easy",
                    positions = new List<PositionAndRotation>
                    {
                        new PositionAndRotation { position = PlanetSceneBuilder.SpawnPoint + new Vector3(40, 0, 0), rotation = Quaternion.identity }
                    }
                }
            };
            // PrimeDust plays from the start until StageBlueSky and PrimeRain from StageRainStart
            // on; the others have no bounds.
            Planet.musicTracks = new List<MusicData>
            {
                Music("PrimeTheme", 120), Music("PrimeWind", 90), Music("PrimeDust", 100, null, StageBlueSky), Music("PrimeRain", 80, StageRainStart, null),
                Music("PrimeCave", 60)
            };
            // Index 4 is PrimeCave, so reordering the list above changes which track is limited to
            // the "Cave" sector.
            Planet.musicTracks[4].sectorToPlayItNames.Add("Cave");
            Planet.meteoEvents = new List<MeteoEventData>
            {
                Meteo("Sandstorm", 120, 0, 0, null, StageBlueSky),
                Meteo("LightRain", 90, 200, 0.6f, StageRainStart, null),
                Meteo("MeteorShower", 60, 0, 0, null, null)
            };
            // Index 2 is MeteorShower; the index depends on the order of the list above.
            Planet.meteoEvents[2].asteroidEventData = AsteroidPrefabs.MeteorShower(Item("Iron"), Item("Cobalt"));
            Planet.envDataStart = Environment("EnvStart", new Color(0.6f, 0.4f, 0.3f));
            Planet.envDataEnd = Environment("EnvEnd", new Color(0.4f, 0.6f, 0.9f));
            Planet.envDataNight = Environment("EnvNight", new Color(0.05f, 0.05f, 0.1f));

            Planet.layersToMoss = new List<TerrainLayer> { Sand };
            Planet.mossPotentialColors = new List<Color> { new Color(0.3f, 0.5f, 0.2f), new Color(0.5f, 0.6f, 0.2f) };

            // A planet of a DLC (Steam and GOG): in the build, playable only once owned.
            DlcPlanet = ScriptableObject.CreateInstance<PlanetData>();
            DlcPlanet.name = DlcPlanetId;
            DlcPlanet.id = DlcPlanetId;
            DlcPlanet.showInBuild = true;
            DlcPlanet.steamAppId = 2000001;
            DlcPlanet.gogProductId = 1200000001;
            // The DLC planet gets an empty spawn positions array.
            DlcPlanet.spawnPositions = new PlanetData.SpawnPositions[0];

            PlanetList = ScriptableObject.CreateInstance<PlanetList>();
            PlanetList.name = "PlanetList";
            // The list's private "_planets" field is set by name, holding Planet then DlcPlanet.
            Serialized.Set(PlanetList, "_planets", new[] { Planet, DlcPlanet });
        }

        // A music track, played only from the start stage and before the stop stage (null: no bound).
        private static MusicData Music(string name, int seconds, TerraformStage start = null, TerraformStage stop = null)
        {
            // Gives a silent stereo clip at 44100 Hz; AudioClip.Create takes samples per channel,
            // so 120 seconds is 5,292,000 samples.
            MusicData music = ScriptableObject.CreateInstance<MusicData>();
            music.startTerraformStage = start;
            music.stopTerraformStage = stop;
            music.name = name;
            music.musicTrack = AudioClip.Create(name, 44100 * seconds, 2, 44100, false);
            return music;
        }

        // A weather event between two stages (null: no bound): its environment, rain and wetness.
        private static MeteoEventData Meteo(string name, float duration, int rainEmission, float wetness, TerraformStage start, TerraformStage stop)
        {
            // Each event gets its own environment with priority 10 and fog from 5 to 80, much
            // nearer than the 50 to 600 that Environment sets, plus a silent 10-second audio loop.
            MeteoEventData meteo = ScriptableObject.CreateInstance<MeteoEventData>();
            meteo.name = name;
            meteo.duration = duration;
            meteo.rainEmission = rainEmission;
            meteo.wetness = wetness;
            meteo.startTerraformStage = start;
            meteo.stopTerraformStage = stop;
            meteo.environmentVolume = Environment("Meteo" + name, new Color(0.5f, 0.4f, 0.3f));
            meteo.environmentVolume.priority = 10;
            meteo.environmentVolume.fogStart = 5;
            meteo.environmentVolume.fogEnd = 80;
            meteo.meteoAudioLoop = AudioClip.Create(name, 44100 * 10, 2, 44100, false);
            return meteo;
        }

        // A game settings preset (GameSettingsPreset asset) on the planet: the mode, what dying costs, the gauges' drain.
        private static JsonableGameState Settings(string name, DataConfig.GameSettingMode mode, DataConfig.GameSettingDyingConsequences dying, double gaugeDrain)
        {
            // Every preset has a multiplayer terraformation factor of 1; only the mode, the dying
            // consequence and the gauge drain differ.
            JsonableGameState settings = ScriptableObject.CreateInstance<JsonableGameState>();
            settings.name = name;
            settings.planetId = PlanetId;
            settings.modifierGaugeDrain = gaugeDrain;
            settings.gameMode = mode;
            settings.gameDyingConsequences = dying;
            settings.modifierMultiplayerTerraformationFactor = 1;
            return settings;
        }

        /// <summary>
        /// Uses one colour for the fog, the sky, the equator and the ground, under a white main
        /// light of intensity 1.
        /// </summary>
        public static EnvironmentVolumeVariables Environment(string id, Color skyColor)
        {
            EnvironmentVolumeVariables environment = ScriptableObject.CreateInstance<EnvironmentVolumeVariables>();
            environment.name = id;
            environment.id = id;
            environment.mainLightColor = Color.white;
            environment.mainLightIntensity = 1;
            environment.fogColor = skyColor;
            environment.fogStart = 50;
            environment.fogEnd = 600;
            environment.skyColor = skyColor;
            environment.equatorColor = skyColor;
            environment.groundColor = skyColor;
            environment.intensityMultiplier = 1;
            return environment;
        }
    }
}
