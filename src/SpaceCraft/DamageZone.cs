/*
 * Trigger zone that repeatedly damages the local player while their collider is inside it.
 * Entering starts a damage coroutine and leaving stops every coroutine on this component. Player
 * health, view, audio and status components are cached in static fields shared by all zones and
 * filled by a callback on the local player starting.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(BoxCollider))]
    public class DamageZone : MonoBehaviour
    {
        public int damagePerHit;
        public float damageHitInterval;
        public float damageHitIntervalRandom;
        public AudioClip audioOnDamage;
        [Tooltip("Should not be activated most of the time. When life is under 0 in a damage zone, die instantly if instant death selected.")]
        public bool instantDeath;
        private static PlayerGaugesHandler _playerGaugesHandler;
        private static PlayerView _playerView;
        private static PlayerAudio _playerAudio;
        private static PlayerStatus _playerStatus;

        /// <summary>
        /// Under a ConstructibleGhost the component removes itself, so that object never deals
        /// damage.
        /// </summary>
        private void Start()
        {
            if(GetComponentInParent<ConstructibleGhost>() != null)
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// Called on every tick; registers the callback only while the static cache is still empty.
        /// </summary>
        private void Init()
        {
            if (_playerGaugesHandler == null)
            {
                Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(delegate
                {
                    _playerGaugesHandler = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetGaugesHandler();
                    _playerView = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerView();
                    _playerAudio = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerAudio();
                    _playerStatus = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerStatus();
                });
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other == Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject.GetComponent<Collider>())
            {
                StartCoroutine(ApplyPlayerDamage());
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other == Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject.GetComponent<Collider>())
            {
                StopAllCoroutines();
            }
        }

        /// <summary>
        /// The random jitter is chosen once per entry: for an interval of 1 and a random range of
        /// 0.5, a roll of 0.3 gives hits every 1.3 seconds until exit. The first hit lands
        /// immediately on entry because damage is applied before the first wait.
        /// </summary>
        private IEnumerator ApplyPlayerDamage()
        {
            var wait = new WaitForSeconds(damageHitInterval + Random.Range(0f, damageHitIntervalRandom));
            while (true)
            {
                Init();
                // A gauge drain modifier of 0 disables damage, but the loop keeps running until
                // the player leaves.
                if (Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetModifierGaugeDrain() != 0f)
                {
                    float upcommingHealthValue = _playerGaugesHandler.GetPlayerHealthValue() - damagePerHit;
                    _playerGaugesHandler.AddHealth(damagePerHit * -1f);
                    _playerView.GetDamage(0.75f);
                    if (audioOnDamage != null)
                    {
                        _playerAudio.PlayPlayerSound(audioOnDamage);
                    }
                    // Uses the health before AddHealth minus damage: health 5 with damagePerHit 10
                    // gives -5 and kills, while landing exactly on 0 does not.
                    if (upcommingHealthValue < 0 && instantDeath)
                    {
                        _playerStatus.DieAndRespawn(false, DyingConsequencesHandler.Status.None, default(Vector3));
                        StopAllCoroutines();
                    }
                }

                yield return wait;
            }
        }
    }
}
