/*
 * Creates the progression data. Create runs CreateGroups before CreateStory because the blue-sky
 * event unlocks the Antenna that CreateGroups assigns. CreateGroups registers the screens, the
 * antenna and the unlockable furniture, and CreateStory builds messages and story events and adds
 * them to the planet's lists. The tutorial steps are appended last and look up OxygenTank1 and
 * Container1, so those groups must already be registered. The properties keep the messages and
 * events that other code needs by reference.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The progression's assets: groups unlocked by the terraformation value (Desk1, Fabric1) or by blueprint chip
    // tiers (Bed1, Chair1: UnlockingData), the blueprint chip, the screens that open the Blueprints, Messages and Energy
    // windows and the antenna the messages need; the messages (Resources "Messages/"), the planet's story events
    // and tutorial steps.
    public class ProgressAssets
    {
        /// <summary>
        /// Set to the existing BlueprintT1 item; no new item is created for it.
        /// </summary>
        public GroupDataItem BlueprintChip { get; private set; }

        public GroupDataConstructible Antenna { get; private set; }

        /// <summary>
        /// Only the welcome and note messages are kept on properties; the landing and blue-sky
        /// messages stay local to CreateStory.
        /// </summary>
        public MessageData MessageWelcome { get; private set; }

        public MessageData MessageNote { get; private set; }

        public StoryEventData EventLanding { get; private set; }

        public StoryEventData EventBlueSky { get; private set; }

        public StoryEventData EventReceptacle { get; private set; }

        /// <summary>
        /// Returns a new instance each call, and each call registers its groups, messages and
        /// events again.
        /// </summary>
        public static ProgressAssets Create(GameAssets assets)
        {
            ProgressAssets progress = new ProgressAssets();
            progress.CreateGroups(assets);
            progress.CreateStory(assets);
            // AddRange appends to tutorialSteps, so any steps already on the planet come before
            // these three.
            assets.Planet.tutorialSteps.AddRange(new[]
            {
                Step(DataConfig.TutorialStepType.CreateInInventory, assets.Item("OxygenTank1")),
                Step(DataConfig.TutorialStepType.Equip, assets.Item("OxygenTank1")),
                Step(DataConfig.TutorialStepType.CreateInWorld, assets.Groups["Container1"])
            });
            return progress;
        }

        private void CreateGroups(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            GroupDataItem silicon = assets.Item("Silicon");
            BlueprintChip = assets.Item("BlueprintT1");
            // The antenna is a 1×4×1 building made of two iron; it is locked until the blue-sky
            // event unlocks it.
            Antenna = assets.Add(GroupAssets.Constructible("Antenna1", WorldPrefabs.Building("Antenna1", new Vector3(1, 4, 1)), DataConfig.GroupCategory.BaseBuilding, iron, iron));
            assets.Add(GroupAssets.Constructible("ScreenUnlockables", Screen("ScreenUnlockables", DataConfig.UiType.Blueprints), DataConfig.GroupCategory.BaseBuilding, iron, silicon));
            assets.Add(GroupAssets.Constructible("ScreenMessage", Screen("ScreenMessage", DataConfig.UiType.Messages), DataConfig.GroupCategory.BaseBuilding, iron, silicon));
            assets.Add(GroupAssets.Constructible("ScreenEnergy", Screen("ScreenEnergy", DataConfig.UiType.Energy), DataConfig.GroupCategory.Screens, iron, silicon));

            // The desk unlocks at a terraformation value of 500 and the fabric at 2000.
            assets.Add(GroupAssets.Constructible("Desk1", WorldPrefabs.Building("Desk1", new Vector3(2, 1, 1)), DataConfig.GroupCategory.BaseBuilding, iron)).unlockingValue = 500;
            assets.Add(GroupAssets.WithRecipe(GroupAssets.Item("Fabric1", WorldPrefabs.Item("Fabric1")), silicon)).unlockingValue = 2000;
            // Fabric1 is looked up again after Add, so the craft station is added to the
            // registered group.
            assets.Item("Fabric1").craftableInList.Add(DataConfig.CraftableIn.CraftStationT1);
            GroupDataConstructible bed = assets.Add(GroupAssets.Constructible("Bed1", BuildingPrefabs.Furniture("Bed1", new Vector3(2, 1, 1), 12, new Vector3(0, 1, 0)), DataConfig.GroupCategory.BaseBuilding, iron));
            GroupDataConstructible chair = assets.Add(GroupAssets.Constructible("Chair1", BuildingPrefabs.Furniture("Chair1", new Vector3(1, 1, 1), 11, new Vector3(0, 0.5f, 0)), DataConfig.GroupCategory.BaseBuilding, iron));
            // Clearing the world unit means the bed and chair do not unlock by a terraformation
            // value; the tier lists below unlock them instead.
            bed.unlockingWorldUnit = DataConfig.WorldUnitType.Null;
            chair.unlockingWorldUnit = DataConfig.WorldUnitType.Null;
            assets.UnlockingData.tier1GroupToUnlock.Add(bed);
            assets.UnlockingData.tier2GroupToUnlock.Add(chair);
        }

        // Story: the landing message comes before the blue sky; the blue sky's event brings its message, a sandstorm,
        // unlocks the antenna and plays the crash site's GameEvent (PlanetSceneBuilder).
        private void CreateStory(GameAssets assets)
        {
            // The stringId doubles as the text key, so the ids must match localization keys.
            MessageWelcome = Message("Message_Welcome", DataConfig.MessageType.FromOuterSpace, false);
            MessageData landing = Message("Message_Landing", DataConfig.MessageType.FromOuterSpace, false);
            MessageData blueSky = Message("Message_BlueSky", DataConfig.MessageType.FromOuterSpace, false);
            MessageNote = Message("Message_Note", DataConfig.MessageType.FromWorld, true);

            // Landing has no start stage and stops at blue sky. Blue sky starts at that stage and
            // also needs landing to have triggered, which orders the two events.
            EventLanding = StoryEvent("StoryLanding", landing, null, assets.StageBlueSky);
            EventBlueSky = StoryEvent("StoryBlueSky", blueSky, assets.StageBlueSky, null);
            EventBlueSky.onlyIfAllEventsHaveTriggered.Add(EventLanding);
            // Takes the planet's first meteo event, so meteoEvents must hold at least one entry.
            EventBlueSky.meteoDataEvent = assets.Planet.meteoEvents[0];
            EventBlueSky.unlockGroupOnReceive = Antenna;
            assets.Planet.availableStoryEvents.AddRange(new[] { EventLanding, EventBlueSky });

            // The receptacle's event (StoryPlacesBuilder), a manual one: only its filled inventory launches it.
            EventReceptacle = StoryEvent("StoryReceptacle", null, null, null);
            // manualStoryEvents can be null here, so it is created if needed before the receptacle
            // event is added.
            assets.Planet.manualStoryEvents ??= new List<StoryEventData>();
            assets.Planet.manualStoryEvents.Add(EventReceptacle);
        }

        // A wall screen whose model opens a window when the player acts on it.
        private static GameObject Screen(string name, DataConfig.UiType window)
        {
            return WorldPrefabs.Building(name, new Vector3(1, 2.5f, 0.2f), (root, model) =>
            {
                ConstructionPrefabs.FrontToPlayer(root, 0);
                // Serialized.Set writes the component's uiType field by name.
                Serialized.Set(model.AddComponent<ActionOpenUi>(), "uiType", window);
            });
        }

        private static MessageData Message(string id, DataConfig.MessageType type, bool displayOnceRead)
        {
            MessageData message = ScriptableObject.CreateInstance<MessageData>();
            message.name = id;
            message.stringId = id;
            // For example, "Message_Note" gets the sender key "Message_Note_Sender".
            message.senderStringId = id + "_Sender";
            message.yearSent = "2473";
            message.messageType = type;
            message.displayOnMessagesScreenOnceRead = displayOnceRead;
            // Registered under "Messages/" plus the id, such as "Messages/Message_Welcome", so a
            // resource lookup by that path finds it.
            ResourceAssets.Register("Messages/" + id, message);
            return message;
        }

        private static StoryEventData StoryEvent(string id, MessageData message, TerraformStage start, TerraformStage stop)
        {
            StoryEventData storyEvent = ScriptableObject.CreateInstance<StoryEventData>();
            storyEvent.name = id;
            storyEvent.id = id;
            storyEvent.messageDataStart = message;
            // Every event built here can trigger only once.
            storyEvent.canOnlyBeTriggerdOnce = true;
            storyEvent.startTerraformStage = start;
            storyEvent.stopTerraformStage = stop;
            return storyEvent;
        }

        private static TutorialStep Step(DataConfig.TutorialStepType type, GroupData group)
        {
            TutorialStep step = ScriptableObject.CreateInstance<TutorialStep>();
            // The name joins the enum name and the group id; for example, Equip with OxygenTank1
            // gives "EquipOxygenTank1".
            step.name = type + group.id;
            step.tutorialStepType = type;
            step.groupsData = new List<GroupData> { group };
            return step;
        }
    }
}
