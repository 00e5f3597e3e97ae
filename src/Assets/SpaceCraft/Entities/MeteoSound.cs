/*
 * Plays the looping sound of the current weather event with volume scaled by event intensity. When
 * the listener is inside a livable area or where rain must not fall, maximum volume drops by 30%
 * and pitch to 0.7.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class MeteoSound : MonoBehaviour
    {
        /// <summary>
        /// Percentage cut from the starting volume, e.g. 0.8 with 30% gives a maximum of 0.56.
        /// </summary>
        private float soundReductionIfInside = 30; // % to reduce sound if inside
        public AudioSource meteoAudioSource;
        private float audioSourceVolumeAtStart; // Volume at start of the audio source
        private float maxVolume;
        private bool isInLivable;
        private bool isWhereItShouldNotRain;
        private float lastKnownLerpValue;
        private bool isInited;

        /// <summary>
        /// Captures the inspector volume as the maximum and mutes the source; it runs once, on the
        /// first IsInLivable call.
        /// </summary>
        private void Init()
        {
            if (!isInited)
            {
                audioSourceVolumeAtStart = meteoAudioSource.volume;
                meteoAudioSource.volume = 0.0f;
                maxVolume = audioSourceVolumeAtStart;
                isInited = true;
            }
        }

        public void SetMeteoLerpValue(float _meteoLerpValue)
        {
            lastKnownLerpValue = _meteoLerpValue;
            if (isInLivable || isWhereItShouldNotRain)
            {
                maxVolume = audioSourceVolumeAtStart - audioSourceVolumeAtStart * soundReductionIfInside / 100f;
                meteoAudioSource.pitch = 0.7f;
            }
            else
            {
                maxVolume = audioSourceVolumeAtStart;
                meteoAudioSource.pitch = 1f;
            }

            // Volume follows intensity linearly, e.g. a maximum of 0.56 at intensity 0.5 gives
            // 0.28.
            meteoAudioSource.volume = Mathf.Lerp(0.0f, maxVolume, _meteoLerpValue);
        }

        public void StartMeteoAudio(MeteoEventData _selectedDataMeteoEvent)
        {
            if (_selectedDataMeteoEvent.meteoAudioLoop != null)
            {
                meteoAudioSource.clip = _selectedDataMeteoEvent.meteoAudioLoop;
                meteoAudioSource.Play();
            }
        }

        public void StopMeteoAudio()
        {
            meteoAudioSource.Stop();
        }


        public void IsInLivable(bool _isInLivable)
        {
            Init();
            isInLivable = _isInLivable;
            // The last intensity is reapplied so the volume and pitch change takes effect at once
            // instead of waiting for the next intensity update.
            SetMeteoLerpValue(lastKnownLerpValue);
        }

        public void IsWhereItShouldNotRain(bool _isWhereItShouldNotRain)
        {
            // Only stored; it takes effect on the next SetMeteoLerpValue call.
            isWhereItShouldNotRain = _isWhereItShouldNotRain;
        }
    }
}
