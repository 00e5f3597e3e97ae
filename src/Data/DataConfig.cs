/*
 * Groups the game's shared enumerations inside one class, which holds nothing else. Other code
 * reads these values rather than the class: EffectOnPlayer stores an EffectOnPlayerType, the save
 * code looks up WorldUnitType units such as Oxygen, Heat and Terraformation, and it reads a
 * GameSettingMode from saved game state. Most enums leave their values implicit, so each member's
 * number is its position counting from 0. Inserting or reordering members therefore changes the
 * number of every member after it.
 */
using System;

namespace SpaceCraft
{
    /// <summary>
    /// Members are reached through the class name, as DataConfig.WorldUnitType.Terraformation in
    /// the save code.
    /// </summary>
    public class DataConfig
    {
        //ENUM related
        //All the possible Build panel type used in the UI - see UiConstruction.cs
        public enum BuildPanelSubType
        {
            /// <summary>
            /// WallNull is 0, so a field of this type left unset reads as WallNull rather than
            /// None.
            /// </summary>
            WallNull,
            WallPlain,
            WallCorridor,
            WallGlass,
            WallDoor,
            FloorLight,
            FloorGlass,
            FloorPlain,
            FloorLab,
            /// <summary>
            /// WallLab (9) follows FloorLab (8), so wall and floor subtypes are interleaved and a
            /// value's numeric range does not tell its panel type.
            /// </summary>
            WallLab,
            FloorNoLight,
            WallInside,
            /// <summary>
            /// None is 12, a value distinct from WallNull, so code testing for an empty choice must
            /// know which of the two it expects.
            /// </summary>
            None
        }

        //All the possible Build panel type used in the UI - see UiConstruction.cs
        public enum BuildPanelType
        {
            Null,
            Wall,
            Floor
        }

        //Controller actions to call when a key is pressed
        public enum ControllerActions
        {
            /// <summary>
            /// With no Null member, 0 is Action, so an unset field of this type means Action.
            /// </summary>
            Action,
            Consume,
            Drop,
            Pin
        }

        //Craftable in requirement
        public enum CraftableIn
        {
            Null,
            CraftStationT1,
            CraftStationT2,
            CraftStationT3,
            CraftRocket,
            CraftBioLab,
            CraftGeneticT1,
            CraftIncubatorT1,
            CraftDroneT1,
            CraftOvenT1,
            CraftVehicleT1
        }

        //Possible effect on the player when used
        public enum EffectOnPlayerType
        {
            /// <summary>
            /// 0 is Null, which an EffectOnPlayer asset holds when its type field is never
            /// assigned.
            /// </summary>
            Null,
            ReduceOxygenConsumption,
            ReduceWaterConsumption,
            IncreaseSpeed
        }

        //Emote values seen by the other players (PlayerShareState emote)
        public enum EmoticonsOtherPlayers
        {
            /// <summary>
            /// Fixed at 9 instead of following its position, so it stays 9 whatever members are
            /// added; 0, the default, names no member here.
            /// </summary>
            PETTING = 9
        }

        public enum EquipableType
        {
            Null,
            OxygenTank,
            BackpackIncrease,
            EquipmentIncrease,
            MultiToolLight,
            MultiToolDeconstruct,
            MultiToolBuild,
            MultiToolMineSpeed,
            Speed,
            CompassHUD,
            Jetpack,
            AirFilter,
            MultiToolCleanConstruction,
            MapChip,
            PinChip,
            Skin,
            /// <summary>
            /// LogisticChip is 16; the trailing comma lets a new member be appended after it,
            /// taking 17.
            /// </summary>
            LogisticChip,
        }

        public enum GameSettingDyingConsequences
        {
            NoConsequences,
            DropSomeItems,
            DropAllItems,
            /// <summary>
            /// Values run from 0 to 3 in declaration order, with DeleteSaveFile at 3.
            /// </summary>
            DeleteSaveFile
        }
        
        public enum GameSettingMode
        {
            Chill,
            Standard,
            Intense,
            Hardcore,
            Creative,
            /// <summary>
            /// Custom is 5, after Chill to Creative at 0 to 4.
            /// </summary>
            Custom
        }

        public enum PlayMode
        {
            Free,
            Classic,
            FreeLimited
        }

        /// <summary>
        /// Terraformation is 5. The save code writes six of these units (Oxygen, Heat, Pressure,
        /// Plants, Insects, Animals) and reads Terraformation when gathering save info.
        /// </summary>
        public enum WorldUnitType
        {
            Null,
            Oxygen,
            Energy,
            Heat,
            Pressure,
            Terraformation,
            Biomass,
            Plants,
            Insects,
            Animals,
        }

        //Gene type
        public enum GeneticTraitType
        {
            Null,
            Species,
            ColorA,
            ColorB,
            PatternColor,
            Pattern,
            Variant,
            Bioluminescence,
            Size
        }

        //All possible group category
        public enum GroupCategory
        {
            Null,
            BaseBuilding,
            Machines,
            Screens,
            Furnitures,
            Misc,
            Biomass
        }

        //Tags used in the ObjectTagHandler through set on GameObject parents
        public enum HomemadeTag
        {
            /// <summary>
            /// There is no Null member here, so 0 is IsInsideLivable and an unset tag field names a
            /// real tag; the last member, IsInsideBreathableArea, is 17.
            /// </summary>
            IsInsideLivable,
            ConstructibleCollisionDetector,
            SurfaceWall,
            SurfaceFloor,
            SurfaceTerrain,
            SurfaceGrid,
            SurfaceTopContainer,
            IgnoreCollisionForConstraintNotColling,
            IsUnderWater,
            IsUnderTerrain,
            ShouldNotRainHere,
            IsTouchingWater,
            SurfaceWater,
            DisableConstruction,
            NoFlyZone,
            StopCameraShaking,
            SurfaceEndingExplosion,
            IsInsideBreathableArea,
        }
        
        //All possible item category
        public enum ItemCategory
        {
            Null,
            Equipment,
            SeedPlant,
            SeedVegetable,
            FusionEnergy,
            SeedTree,
            Larvae,
            WardenKey,
            Fuse,
            KeyCard,
            GeneticTrait,
            DNASequence,
            Food
        }

        //All possible item sub-category
        public enum ItemSubCategory
        {
            Null,
            LarvaeButterfly,
            LarvaeBee,
            LarvaeFirefly,
            EggFish,
            EggAmphibian,
            FuseEnergy,
            FuseProduction,
            FuseHeat,
            FuseOxygen,
            FusePressure,
            FusePlants,
            FuseTradeRockets,
            /// <summary>
            /// Skin here is 13 while EquipableType.Skin is 15, so the two same-named members are
            /// separate values and cannot be exchanged as integers.
            /// </summary>
            Skin,
            VehicleEquipment
        }

        public enum LogisticDisplayType
        {
            Display,
            AlwaysHide
        }

        //Setting values of the machines that destroy their inventory content
        public enum MachineAlarmReactorDestructMode
        {
            /// <summary>
            /// Pinned to 1, so 0, the default, is not this mode.
            /// </summary>
            DestructWhenInventoryIsFull = 1
        }

        //All possible message type
        public enum MessageType
        {
            FromOuterSpace,
            FromWorld,
        }

        //All possible multitool state
        public enum MultiToolState
        {
            Null,
            Deconstruct,
            Build
        }

        public enum OreVeinIdentifer
        {
            tier1,
            tier2,
            fish1
        }

        /// <summary>
        /// There is no Null member, so 0 is StairsUp, and Farm, the last member, is 8.
        /// </summary>
        public enum SnapsIdentifier
        {
            StairsUp,
            StairsDown,
            Foundation,
            UnderPod,
            Ligtbox,
            Sofa,
            Desktop,
            Container,
            Farm
        }

        //All possible trade category
        public enum TradeCategory
        {
            /// <summary>
            /// TradeCategory keeps Null at 0, so tier1 is 1 and hidden is 3.
            /// </summary>
            Null,
            tier1,
            interplanetary,
            hidden
        }
        
        //All possible tutorial step type
        public enum TutorialStepType
        {
            CreateInInventory,
            CreateInWorld,
            CreatePanel,
            Equip
        }

        //UI Informations types
        public enum UiInformationsType
        {
            Null,
            DropOnFloor,
            InInventory,
            OutInventory,
            Tutorial,
            PinnedRecipe
        }

        //All possible UI Setting types
        public enum UiSettingType
        {
            Null,
            AutoDestroy,
            AutoLaunchTradeRocket
        }

        // All UI types managed in the UIManager
        public enum UiType
        {
            Null,
            Construction,
            Equipment,
            Container,
            Craft,
            Feedback,
            Options,
            Blueprints,
            ColorPicker,
            Energy,
            Pause,
            Reader,
            TextInput,
            Messages,
            Biodome,
            Balancing,
            Map,
            Genetics,
            Rockets,
            Teleporter,
            DevBranch,
            GroupSelector,
            NewUpdate,
            Logistics,
            Trade,
            Chat,
            PortalGenerator,
            DNAExtractor,
            DNASynthetizer,
            DeparturePlatform,
            /// <summary>
            /// VehicleBackToGarage is 30, counting Null as 0.
            /// </summary>
            VehicleBackToGarage
        }

        // All possible usable types
        public enum UsableType
        {
            Null,
            Eatable,
            Breathable,
            Drinkable,
            AquireTokens,
            ConsumeByDroping,
            Buildable
        }
    }
}
