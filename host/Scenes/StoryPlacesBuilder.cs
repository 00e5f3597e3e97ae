using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The planet scene's story places: a note to read (ActionReadble), a place that unlocks an achievement when the
    // player walks in (AchievementLocation), a crash site whose smoke and sound play when the blue sky's story
    // event is launched (GameEvent), and the endings' points of view (World/EndingData/<ending id>), one each, 10 m
    // north of the spawn point (the ending sets the player 10 m behind it), with the text the black screen shows there
    // (LocalizedText). A sign in the yard writes the crash site's coordinates (AutoWriteCoordinates). West of the pod the
    // Warden device, whose trigger launches its explosion's story event, and a receptacle that, filled, opens a door.
    public class StoryPlacesBuilder
    {
        public static readonly Vector3 NotePosition = PlanetSceneBuilder.SpawnPoint + new Vector3(2, 0, 3);

        public static readonly Vector3 AchievementPlace = PlanetSceneBuilder.SpawnPoint + new Vector3(25, 0, 0);

        public static readonly Vector3 WardenDevicePosition = PlanetSceneBuilder.SpawnPoint + new Vector3(-20, 0, -20);

        public static readonly Vector3 ReceptaclePosition = PlanetSceneBuilder.SpawnPoint + new Vector3(-20, 0, -35);

        private readonly GameAssets _assets;

        public StoryPlacesBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build()
        {
            GameObject note = new GameObject("Note");
            note.transform.position = NotePosition;
            WorldPrefabs.AddModel(note, new Vector3(0.4f, 2, 0.4f));
            BoxCollider noteBox = note.AddComponent<BoxCollider>();
            noteBox.size = new Vector3(0.4f, 2, 0.4f);
            noteBox.center = new Vector3(0, 1, 0);
            note.AddComponent<ActionReadble>().messageData = _assets.Progress.MessageNote;

            GameObject place = new GameObject("PlaceDoor");
            place.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
            place.transform.position = AchievementPlace;
            BoxCollider placeZone = place.AddComponent<BoxCollider>();
            placeZone.isTrigger = true;
            placeZone.size = new Vector3(6, 6, 6);
            placeZone.center = new Vector3(0, 3, 0);
            place.AddComponent<AchievementLocation>().achievementToUnlock = AchievementsData.Ids.LOCATION_DOOR;

            GameObject crashSite = new GameObject("CrashSite");
            crashSite.transform.position = PlanetSceneBuilder.SpawnPoint + new Vector3(-40, 0, 0);
            GameEvent crash = crashSite.AddComponent<GameEvent>();
            crash.linkedStoryEvent = _assets.Progress.EventBlueSky;
            crash.eventSpeed = 0.1f;
            GameObject smoke = new GameObject("Smoke");
            smoke.transform.SetParent(crashSite.transform, false);
            smoke.SetActive(false);
            crash.enableOnEvent = new List<GameObject> { smoke };
            AudioSource rumble = crashSite.AddComponent<AudioSource>();
            rumble.clip = AudioClip.Create("CrashRumble", 44100 * 20, 1, 44100, false);
            crash.soundsOnEvent = new List<AudioSource> { rumble };
            CrashSiteCoordinates(crashSite);
            WardenDevice();
            Receptacle();

            GameObject endings = new GameObject("EndingData");
            endings.transform.SetParent(new GameObject("World").transform, false);
            foreach (string ending in SpacePrefabs.EndingIds)
            {
                GameObject pointsOfView = new GameObject(ending);
                pointsOfView.transform.SetParent(endings.transform, false);
                GameObject pointOfView = new GameObject("PointOfView");
                pointOfView.transform.SetParent(pointsOfView.transform, false);
                pointOfView.transform.position = PlanetSceneBuilder.SpawnPoint + new Vector3(0, 2, 10);
                pointOfView.SetActive(false);
                LocalizedText text = new GameObject("Text").AddComponent<LocalizedText>();
                text.transform.SetParent(pointOfView.transform, false);
                text.textId = "Ending_" + ending;
            }
        }

        // A sign in the yard, 3 m ahead and 3 m right of the yard's point, with the crash site's coordinates.
        private static void CrashSiteCoordinates(GameObject crashSite)
        {
            GameObject sign = WorldPrefabs.Prop("CrashSiteSign", new Vector3(0.2f, 1.5f, 1));
            sign.transform.position = PlanetPropsBuilder.YardPoint + new Vector3(3, 0, -3);
            AutoWriteCoordinates coordinates = sign.AddComponent<AutoWriteCoordinates>();
            coordinates.reference = crashSite;
            coordinates.textContainer = Ui.Text("Coordinates", Ui.Canvas("CrashSiteCanvas", sign));
        }

        // The Warden device: its casing (with the trigger on its +x side) is gone and its ruins stand once its explosion's
        // story event was launched (kept after a reload); its core sinks into the ground, shaking, while the event runs.
        private void WardenDevice()
        {
            StoryEventData explosion = _assets.Logistics.WardenDeviceExplosion;
            GameObject device = new GameObject("WardenDevice");
            device.transform.position = WardenDevicePosition;
            GameObject casing = WorldPrefabs.Prop("Casing", new Vector3(2, 3, 2));
            casing.transform.SetParent(device.transform, false);
            GameObject ruins = new GameObject("Ruins");
            ruins.transform.SetParent(device.transform, false);
            WorldPrefabs.AddModel(ruins, new Vector3(2, 0.5f, 2));
            GameEventShowDependingOnStoryEvent state = device.AddComponent<GameEventShowDependingOnStoryEvent>();
            state.linkedStoryEvent = explosion;
            state.toHideWhenStoryEventIsSet = new List<GameObject> { casing };
            state.toShowWhenStoryEventIsSet = new List<GameObject> { ruins };

            GameObject core = new GameObject("Core");
            core.transform.SetParent(device.transform, false);
            WorldPrefabs.AddModel(core, new Vector3(1, 1, 1));
            GameEventTranslateAndShake sinking = core.AddComponent<GameEventTranslateAndShake>();
            sinking.linkedStoryEvent = explosion;
            sinking.eventSpeed = 0.2f;
            sinking.startPosition = WardenDevicePosition + new Vector3(0, 3, 0);
            sinking.endPosition = WardenDevicePosition + new Vector3(0, -1, 0);
            sinking.shakeForce = 0.1f;

            GameObject trigger = WorldPrefabs.Prop("Trigger", new Vector3(0.2f, 0.8f, 0.5f));
            trigger.transform.SetParent(casing.transform, false);
            trigger.transform.localPosition = new Vector3(1.1f, 1.2f, 0);
            ActionLaunchGameEvent launch = trigger.AddComponent<ActionLaunchGameEvent>();
            launch.gameEvent = sinking;
            launch.delayInSec = 2;
        }

        // A receptacle of two slots (its front on +x): what is put in locks, and filled it closes its window and
        // launches its story event, which swings open the door on its +z side (2 to 4 m); its lamp blinks until then.
        private void Receptacle()
        {
            StoryEventData opening = _assets.Progress.EventReceptacle;
            GameObject receptacle = WorldPrefabs.Prop("Receptacle", new Vector3(0.8f, 2, 0.8f));
            receptacle.transform.position = ReceptaclePosition;
            receptacle.AddComponent<ActionOpenable>();
            receptacle.AddComponent<WorldObjectAssociated>();
            receptacle.AddComponent<InventoryAssociated>();
            Serialized.Set(receptacle.AddComponent<WorldUniqueId>(), "worldUniqueId", 101000002);
            Serialized.Set(receptacle.AddComponent<InventoryFromScene>(), "size", 2);
            receptacle.AddComponent<InventoryLockContent>();
            receptacle.AddComponent<InventoryAutoClose>().closeWhenFull = true;

            GameObject door = new GameObject("ReceptacleDoor");
            door.transform.position = ReceptaclePosition + new Vector3(0, 0, 2);
            GameObject panel = WorldPrefabs.Prop("Panel", new Vector3(0.2f, 3, 2));
            panel.transform.SetParent(door.transform, false);
            panel.transform.localPosition = new Vector3(0, 0, 1);
            GameEventRotate swing = door.AddComponent<GameEventRotate>();
            swing.linkedStoryEvent = opening;
            swing.eventSpeed = 0.5f;
            swing.startRotation = Quaternion.identity;
            swing.endRotation = Quaternion.Euler(0, -90, 0);
            receptacle.AddComponent<InventoryStartGameEvent>().gameEvents = new List<GameEvent> { swing };

            GameObject lamp = new GameObject("ReceptacleLamp");
            lamp.transform.SetParent(receptacle.transform, false);
            lamp.transform.localPosition = new Vector3(0, 2.1f, 0);
            GameObject light = new GameObject("Light");
            light.transform.SetParent(lamp.transform, false);
            light.AddComponent<Light>();
            GameEventBlink blink = lamp.AddComponent<GameEventBlink>();
            blink.linkedStoryEvent = opening;
            blink.eventSpeed = 0.5f;
            blink.toBlinkGameObjects = new List<GameObject> { light };
        }
    }
}
