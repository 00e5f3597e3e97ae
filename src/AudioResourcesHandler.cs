/*
 * Only holds clips set in the inspector and plays nothing itself: single clips for actions and
 * alerts, and lists for swimming and for walking on water, sand, metal and wood.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    // Holds the sounds that the player's components play.
    public class AudioResourcesHandler : MonoBehaviour
    {
        public AudioClip recoltSound;
        public AudioClip createGhost;
        public AudioClip buildGhost;
        public AudioClip playerConsumeWater;
        public AudioClip playerConsumeOxygen;
        public AudioClip changeTool;
        public AudioClip playerGrab;
        public AudioClip playerFallDamage;
        public AudioClip alertUnlockableUnlocked;

        /// <summary>
        /// Each list can hold several clips for the same action.
        /// </summary>
        public List<AudioClip> swimming = new List<AudioClip>();
        public List<AudioClip> walkOnWater = new List<AudioClip>();
        public List<AudioClip> walkOnSand = new List<AudioClip>();
        public List<AudioClip> walkOnMetal = new List<AudioClip>();
        public List<AudioClip> walkOnWood = new List<AudioClip>();
    }
}
