/*
 * PlayRandom picks a clip with equal chance and plays it as a one-shot; without a source or
 * without clips it does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    // Plays one of its clips, picked at random, on its audio source.
    public class AudioRandomSFX : MonoBehaviour
    {
        public List<AudioClip> clips = new List<AudioClip>();
        [SerializeField] private AudioSource _audioSource;

        public void PlayRandom()
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            if (_audioSource == null || clips.Count == 0)
            {
                return;
            }
            // With int bounds Random.Range excludes the maximum, so the index runs from 0 to Count
            // - 1.
            _audioSource.PlayOneShot(clips[Random.Range(0, clips.Count)]);
        }
    }
}
