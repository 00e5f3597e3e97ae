/*
 * Tracks which tagged trigger volumes the player is inside, and turns that set into swimming,
 * breathing, weather, audio and no-fly states. Trigger enter and exit maintain two parallel lists,
 * one of tags and one of their colliders, at matching indexes. Every change ends in
 * SendColliderInfos, which derives all states from the tag list alone. A check every three seconds
 * also drops colliders that were destroyed or no longer overlap. Entering an under-terrain volume
 * kills and respawns the player instead of being tracked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerDirectEnvironment : MonoBehaviour
    {
        /// <summary>
        /// Same length and order as _collidersEntered: index i holds the tag of collider i, so
        /// every add and removal must touch both lists.
        /// </summary>
        private List<DataConfig.HomemadeTag> _collidersEnteredTags = new List < DataConfig.HomemadeTag>();
        private List<Collider> _collidersEntered = new List<Collider>();
        PlayerStatus _playerStatus;
        PlayerGaugesHandler _playerGaugesHandler;
        PlayerMovable _playerMovable;
        PlayerAudio _playerAudio;
        MeteoHandler _meteoHandler;
        PlayerUpdateAnimator _playerUpdateAnimator;

        void Start()
        {
            _playerStatus = GetComponent<PlayerStatus>();
            _playerGaugesHandler = GetComponent<PlayerGaugesHandler>();
            _playerMovable = GetComponent<PlayerMovable>();
            _playerAudio = GetComponent<PlayerAudio>();
            _playerUpdateAnimator = GetComponentInChildren<PlayerUpdateAnimator>();

            StartCoroutine(CheckIfCollidersStillExists(3f));
        }

        void OnTriggerEnter(Collider other)
        {
            // Triggers that arrive before Start has found PlayerStatus are ignored and never
            // tracked.
            if (_playerStatus == null)
            {
                return;
            }

            var homemadeTag = other.gameObject.GetComponent<HomemadeTag>();
            if (homemadeTag != null)
            {
                // A breathing volume records the last breathing position, then falls through to be
                // tracked like any other tag.
                if (homemadeTag.GetHomemadeTag() == DataConfig.HomemadeTag.IsInsideLivable || homemadeTag.GetHomemadeTag() == DataConfig.HomemadeTag.IsInsideBreathableArea)
                {
                    _playerStatus.SetLastBreathingPosition(other.gameObject);
                }
                else
                if (homemadeTag.GetHomemadeTag() == DataConfig.HomemadeTag.IsUnderTerrain)
                {
                    _playerStatus.DieAndRespawn();
                    return;
                }
                _collidersEnteredTags.Add(homemadeTag.GetHomemadeTag());
                _collidersEntered.Add(other);

                SendColliderInfos();
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.gameObject.GetComponent<HomemadeTag>() != null)
            {

                // IndexOf finds the first match, so a collider that was never tracked is ignored.
                int index = _collidersEntered.IndexOf(other);
                if (index >= 0)
                {
                    _collidersEnteredTags.RemoveAt(index);
                    _collidersEntered.RemoveAt(index);

                    SendColliderInfos();
                }
            }
        }

        IEnumerator CheckIfCollidersStillExists(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                VerifyLivableColliders();
                yield return wait;
            }
        }

        /// Make sure colliders still exists and are active.
        public void VerifyLivableColliders()
        {
            // Walking backwards lets RemoveAt drop entries without shifting the ones not yet
            // visited.
            for (int i = _collidersEntered.Count - 1; i > -1; i--)
            {
                Collider col = _collidersEntered[i];

                // A destroyed collider compares equal to null in Unity. Otherwise only the
                // axis-aligned bounds are compared, so an entry is kept while the two boxes still
                // overlap.
                if (col == null || !col.bounds.Intersects(GetComponent<Collider>().bounds))
                {
                    _collidersEnteredTags.RemoveAt(i);
                    _collidersEntered.RemoveAt(i);
                }
            }

            // Sent even when nothing was removed, so all states are refreshed every three seconds.
            SendColliderInfos();
        }

        void SendColliderInfos()
        {
            bool isUnderWater = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.IsUnderWater);

            // The swimming animation is updated before the PlayerMovable check, so it still runs
            // when the movement component is missing.
            if (_playerUpdateAnimator != null)
            {
                if (isUnderWater)
                {
                    _playerUpdateAnimator.StartSwimming();
                }
                else
                {
                    _playerUpdateAnimator.StopSwimming();
                }
            }

            if (_playerMovable == null)
            {
                return;
            }

            bool isInLivable = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.IsInsideLivable);
            bool isInBreathable = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.IsInsideBreathableArea);

            bool isTouchingWater = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.IsTouchingWater);
            bool shouldNotRain = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.ShouldNotRainHere);
            bool isInNoFlyZone = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.NoFlyZone);

            _playerMovable.IsSwimming(isUnderWater);
            // Breathing needs either a livable volume that is not under water, or a breathable
            // area. For example, livable plus under water gives false, and adding a breathable
            // area to that gives true.
            _playerGaugesHandler.SetPlayerCanBreathe((isInLivable && !isUnderWater) || isInBreathable ? true : false);
            // A breathable area cancels the under-water state for the gauges, but not for swimming
            // or audio.
            _playerGaugesHandler.SetPlayerIsUnderWater(isUnderWater && !isInBreathable);

            // The weather manager is looked up lazily, and the lookup is retried on each call
            // until it succeeds.
            if (_meteoHandler == null)
            {
                _meteoHandler = Managers.GetManager<MeteoHandler>();
            }

            if (_meteoHandler != null)
            {
                // For weather, being under water counts as livable, along with livable and
                // breathable volumes.
                _meteoHandler.SetIsInLivable(isInLivable || isUnderWater || isInBreathable);
                _meteoHandler.SetShouldNotRain(shouldNotRain);
            }

            _playerAudio.SetUnderWater(isUnderWater);
            _playerAudio.SetTouchingWater(isTouchingWater);
            _playerMovable.SetIsInNoFlyZone(isInNoFlyZone);
        }

        /// <summary>
        /// Only the livable tag counts here, unlike the weather check, which also accepts
        /// breathable and under-water volumes.
        /// </summary>
        public bool GetIsInLivable()
        {
            return (_collidersEnteredTags.Contains(DataConfig.HomemadeTag.IsInsideLivable));
        }
    }
}
