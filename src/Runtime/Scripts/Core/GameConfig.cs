/*
 * Holds static game-wide settings that other code reads: build flags, starting slot counts, layer
 * names, localisation key prefixes, scene paths, and networking and procedural-generation values.
 * Every member is a mutable static field, and the class contains no logic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GameConfig
    {
        /// <summary>
        /// Application name plus store and community address strings.
        /// </summary>
        public static string AppName = "PlanetCrafter";
        public static string SteamStorePageApp = "steam://StoreAppPage/YOUR_STEAM_APP_ID/";
        public static string SteamStorePageUrl = "https://store.steampowered.com/app/YOUR_STEAM_APP_ID/The_Planet_Crafter/";
        public static string CorruptedFileUrl = "https://steamcommunity.com/sharedfiles/filedetails/?id=YOUR_GUIDE_ID";
        public static string TwitterUrl = "https://twitter.com/example_studio";
        public static string DiscordUrl = "https://discordapp.com/invite/EXAMPLE";
        /// <summary>
        /// Thirteen language identifiers.
        /// </summary>
        public static List<string> TranslatedLangages = new List<string> { "english", "russian", "schinese", "french", "german", "spanish", "portuguese", "polish", "japanese", "korean", "turk", "italian", "tchinese" };
        public static bool IsPrologue = false;
        public static float PrologueMaxTerraIndex = 200000;
        public static bool IsDevBranch = false;
        public static bool IsTrailerBuild = false; // Activates some components for game trailer
        /// <summary>
        /// Slot counts for a new player's inventory and equipment.
        /// </summary>
        public static int startPlayerInventorySize = 12;
        public static int startPlayerEquipmentSize = 4;
        public static float timeBeforeLockInInventory = 8;
        public static string layerDeconstructionName = "Deconstruction";
        public static string layerSectorName = "Sector";
        public static string layerIgnoreRaycast = "Ignore Raycast";
        public static string layerTerrainName = "Terrain";
        public static string layerWaterName = "Water";
        public static string layerPanelName = "Panel";
        public static string layerExplositionName = "Explosion";
        /// <summary>
        /// Static initialisers run in declaration order, so the layer-name fields must stay above
        /// these arrays. If the fields were moved below, the arrays would hold nulls.
        /// </summary>
        public static string[] commonIgnoredLayers = { layerIgnoreRaycast, layerPanelName, layerSectorName, layerDeconstructionName, layerExplositionName };
        /// <summary>
        /// The same names as above, plus the water layer.
        /// </summary>
        public static string[] commonIgnoredAndWater = { layerIgnoreRaycast, layerPanelName, layerSectorName, layerDeconstructionName, layerExplositionName, layerWaterName };
        public static float dyingTime = 9f;
        public static string localizationGroupDescriptionId = "GROUP_DESC_";
        public static string localizationGroupNameId = "GROUP_NAME_";
        public static string localizationGroupCategoryId = "GROUP_CATEG_";
        public static string localizationWorldUnitId = "WORLDUNIT_";
        public static string localizationTerraStageId = "TERRASTAGE_";
        public static string localizationMultiplierId = "MULTIPLIER_";
        public static Vector3 spaceLocation = new Vector3(-500, -500, -500);
        public static string saveHiddenIdentifier = "Backup";
        public static string groupIdForEscapePod = "EscapePod";
        /// <summary>
        /// Sector scene folders, which differ only in the planet folder name.
        /// </summary>
        public static string sectorScenesPath = "Assets/Scenes/Planets/Prime/Sectors/";
        public static string sectorScenesPathHumble = "Assets/Scenes/Planets/Humble/Sectors/";
        public static string instancesScenesPath = "Assets/Scenes/Instances/";
        public static string mainSceneName = "GameMainScene";
        /// <summary>
        /// Maps seven world unit types to group ids.
        /// </summary>
        public static Dictionary<DataConfig.WorldUnitType, string> spaceGlobalMultipliersGroupIds = new()
        {
            { DataConfig.WorldUnitType.Oxygen, "SpaceMultiplierOxygen" },
            { DataConfig.WorldUnitType.Heat, "SpaceMultiplierHeat" },
            { DataConfig.WorldUnitType.Pressure, "SpaceMultiplierPressure" },
            { DataConfig.WorldUnitType.Plants, "SpaceMultiplierPlants" },
            { DataConfig.WorldUnitType.Insects, "SpaceMultiplierInsects" },
            { DataConfig.WorldUnitType.Animals, "SpaceMultiplierAnimals" },
            { DataConfig.WorldUnitType.Biomass, "SpaceMultiplierBiomass" }
        };

        /// <summary>
        /// A ushort covers exactly the range of port numbers, 0 to 65535.
        /// </summary>
        public static ushort defaultMultiplayerPort = 7777; // default port for unity client side network

        public static Color gamepadSelectedColor = new Color(0f,0.8279462f,1f);

        public static int proceduralGeneratorsVersion = 13; // Use version to new update procedural generation
    }
}
