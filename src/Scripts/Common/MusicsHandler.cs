/*
 * Picks and plays background music from a list of MusicData assets. Each asset holds a clip, an
 * optional terraform stage window, and lists of scene names in which it may or may not play.
 * InitMusicHandler must run first, because it sets the AudioSource and the world units handler
 * that the other methods use. It plays a random eligible track after a delay, then starts a
 * coroutine that checks every 45 seconds and starts another track once the AudioSource has
 * stopped. Track selection never returns the same asset twice in a row.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{


    /// <summary>
    /// An asset type created from the editor's Create menu, so each track is configured as a
    /// separate asset.
    /// </summary>
    [CreateAssetMenu(fileName = "MusicTrack", menuName = "Planet Crafter/MusicTrack", order = 0)]
    public class MusicData : ScriptableObject
    {
        [Tooltip("If no terraformation values are set, it wont take terraformation into account to play it or not")]
        public AudioClip musicTrack;
        [Tooltip("Music can start after TerraformStage startvalue")]
        public TerraformStage startTerraformStage;
        [Tooltip("Music wont start after TerraformStage startvalue")]
        public TerraformStage stopTerraformStage;
        [HideInInspector]
        public List<string> sectorToPlayItNames = new List<string>();
        [HideInInspector]
        public List<string> sectorToNotPlayItNames = new List<string>();

        public TerraformStage GetMusicStartTerraformStage()
        {
            return startTerraformStage;
        }
        public TerraformStage GetMusicStopTerraformStage()
        {
            return stopTerraformStage;
        }
        public List<string> GetSectorsToPlayIn()
        {
            return sectorToPlayItNames;
        }
        public List<string> GetSectorsToNotPlayIn()
        {
            return sectorToNotPlayItNames;
        }
        public AudioClip GetMusicAudioClip()
        {
            return musicTrack;
        }
    }

    public class MusicsHandler : MonoBehaviour
    {
        List<MusicData> _availableTracks;
        /// <summary>
        /// When true, GetRandomClip ignores both sector lists and only the stage window and the
        /// no-repeat rule apply.
        /// </summary>
        bool _disableMusicsSectorsLimitations;
        private AudioSource _audioSource;
        private float _musicCheckInterval = 45f;
        private WorldUnitsHandler _worldUnitsHandler;
        /// <summary>
        /// Holds the last track GetRandomClip returned, so the next pick can't repeat it.
        /// </summary>
        private MusicData _previousMusicData;

        public void InitMusicHandler(List<MusicData> availableTracks, bool disableMusicsSectorsLimitations)
        {
            _availableTracks = availableTracks;
            _disableMusicsSectorsLimitations = disableMusicsSectorsLimitations;
            _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            _audioSource = GetComponent<AudioSource>();
            // The first track starts 2 seconds later if the intro was already played, otherwise 20
            // seconds later.
            PlayMusicTrack(GetRandomClip(), Managers.GetManager<SavedDataHandler>().GetSavedDataPlayedIntro() ? 2f : 20f);

            StartCoroutine(TryToChangeMusic(_musicCheckInterval));
        }

        /// <summary>
        /// A null track, which GetRandomClip returns after 1000 failed picks, leaves the current
        /// clip playing. The start time is set before PlayDelayed so playback begins at playAtTime,
        /// and the HUD is updated with the new track.
        /// </summary>
        public void PlayMusicTrack(MusicData musicData, float delay = 0f, float playAtTime = 0f)
        {
            if (musicData == null)
            {
                return;
            }
            _audioSource.clip = musicData.GetMusicAudioClip();
            _audioSource.time = playAtTime;
            _audioSource.PlayDelayed(delay);
            Managers.GetManager<BaseHudHandler>().SetMusicTrackName(musicData);
        }

        /// <summary>
        /// The coroutine runs its first check as soon as it starts and then every timeRepeat
        /// seconds, so a finished track can leave up to that interval of silence.
        /// </summary>
        IEnumerator TryToChangeMusic(float timeRepeat)
        {
            while (true)
            {

                if (_audioSource.isPlaying == false)
                {
                    PlayMusicTrack(GetRandomClip());
                }
                yield return new WaitForSeconds(timeRepeat);
            }
        }

        /// <summary>
        /// Tries up to 1000 random picks and returns the first that passes every test, recording it
        /// as the previous track. The list must not be empty: Random.Range(0, 0) returns 0 and
        /// indexing an empty list throws. With a single track, every pick after the first equals
        /// _previousMusicData, so the call returns null and nothing new plays.
        /// </summary>
        MusicData GetRandomClip()
        {
            int limitGuard = 0;
            while (limitGuard < 1000)
            {
                limitGuard++;
                MusicData musicData = _availableTracks[Random.Range(0, _availableTracks.Count)];

                // A track counts as stage-limited if either bound is set, for example a start
                // stage with no stop stage.
                bool terraformationEnabled = musicData.GetMusicStartTerraformStage() != null || musicData.GetMusicStopTerraformStage() != null;
                // If the world units handler is missing or not yet initialised, stage-limited
                // tracks fail this test, while tracks without stages remain eligible.
                bool terraformationRequirementsMatch = _worldUnitsHandler != null && _worldUnitsHandler.AreUnitsInited() && _worldUnitsHandler.IsWorldValuesAreBetweenStages(musicData.GetMusicStartTerraformStage(), musicData.GetMusicStopTerraformStage());

                bool ignorePreviousMusicBecauseOfSectorConstraints = false;

                if (musicData != _previousMusicData && (!terraformationEnabled || (terraformationEnabled & terraformationRequirementsMatch)))
                {

                    if (!_disableMusicsSectorsLimitations)
                    {
                        // If any scene on the deny list is loaded, the track is rejected; later
                        // matches don't change that.
                        foreach (string sectorNameToAvoid in musicData.GetSectorsToNotPlayIn())
                        {
                            if (IsSectorLoaded(sectorNameToAvoid))
                            {
                                ignorePreviousMusicBecauseOfSectorConstraints = true;
                            }
                        }
                    }
                    if (ignorePreviousMusicBecauseOfSectorConstraints == false)
                    {

                        // An empty allow list means the track may play whatever scenes are loaded.
                        if (_disableMusicsSectorsLimitations || (musicData.GetSectorsToPlayIn().Count == 0))
                        {
                            _previousMusicData = musicData;
                            return musicData;
                        }
                        // Otherwise at least one scene on the allow list must be loaded; if none
                        // is, the loop picks again.
                        foreach (string sectorNameToBeAllowed in musicData.GetSectorsToPlayIn())
                        {
                            if (IsSectorLoaded(sectorNameToBeAllowed))
                            {
                                _previousMusicData = musicData;
                                return musicData;
                            }
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Compares the name of each loaded scene with an exact string match.
        /// </summary>
        bool IsSectorLoaded(string sceneName)
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene loadedScene = SceneManager.GetSceneAt(i);
                if (loadedScene.name == sceneName)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Starts a new pick immediately, from the beginning of the clip and with no delay. If no
        /// pick is found, the current clip keeps playing.
        /// </summary>
        public void ForceChangeMusic()
        {
            MusicData musicData = GetRandomClip();
            PlayMusicTrack(musicData);
        }
    }
}
