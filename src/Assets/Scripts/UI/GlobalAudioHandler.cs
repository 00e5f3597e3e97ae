/*
 * Each public Play method passes its own clip to the one private Play, which plays it as a
 * one-shot on the shared source, so several sounds can overlap. A clip left empty in the
 * inspector, or a missing source, makes that call silent. The source comes from the inspector or,
 * failing that, from this object at Awake.
 */
using UnityEngine;

namespace SpaceCraft
{
    // Plays the sounds of the interface and of the player's alerts on one audio source.
    public class GlobalAudioHandler : MonoBehaviour
    {
        /// <summary>
        /// May be left empty in the inspector; Awake then takes the AudioSource on this same
        /// object, if there is one.
        /// </summary>
        [SerializeField] private AudioSource _audioSource;
        public AudioClip uiOpen;
        public AudioClip uiClose;
        public AudioClip uiHover;
        public AudioClip uiMove;
        public AudioClip uiSelectElement;
        public AudioClip alertLow;
        public AudioClip alertCritical;
        public AudioClip energyRestored;
        public AudioClip energyLack;
        public AudioClip cantDo;
        public AudioClip dropObject;
        public AudioClip checkTutorial;

        private void Awake()
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
        }

        public void PlayUiOpen() { Play(uiOpen); }
        public void PlayUiClose() { Play(uiClose); }
        public void PlayUiHover() { Play(uiHover); }
        public void PlayUiMove() { Play(uiMove); }
        public void PlayUiSelectElement() { Play(uiSelectElement); }
        public void PlayAlertLow() { Play(alertLow); }
        public void PlayAlertCritical() { Play(alertCritical); }
        public void PlayEnergyRestored() { Play(energyRestored); }
        public void PlayEnergyLack() { Play(energyLack); }
        public void PlayCantDo() { Play(cantDo); }
        public void PlayDropObject() { Play(dropObject); }
        public void PlayCheckTutorial() { Play(checkTutorial); }

        /// <summary>
        /// PlayOneShot does not replace the source's own clip, so a sound already playing keeps
        /// going while this one starts.
        /// </summary>
        private void Play(AudioClip clip)
        {
            if (clip != null && _audioSource != null)
            {
                _audioSource.PlayOneShot(clip);
            }
        }
    }
}
