using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The planet scene's story places: a note to read (ActionReadble), a place that unlocks an achievement when the
    // player walks in (AchievementLocation), a crash site whose smoke and sound play when the blue sky's story
    // event is launched (GameEvent), and the endings' points of view (World/EndingData/<ending id>), one each, 10 m
    // north of the spawn point (the ending sets the player 10 m behind it), with the text the black screen shows there
    // (LocalizedText).
    public class StoryPlacesBuilder
    {
        public static readonly Vector3 NotePosition = PlanetSceneBuilder.SpawnPoint + new Vector3(2, 0, 3);

        public static readonly Vector3 AchievementPlace = PlanetSceneBuilder.SpawnPoint + new Vector3(25, 0, 0);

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
    }
}
