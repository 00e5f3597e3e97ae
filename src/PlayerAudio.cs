/*
 * Plays the player's sounds: footsteps from a looping coroutine, one-shot effects through separate
 * AudioSources, a looping recolt sound and a jetpack loop. The input and state setters only update
 * flags. StepsLoop reads those flags on every pass to pick a clip list and the wait before the
 * next step. Clips come from the AudioResourcesHandler manager fetched in Start, so the play
 * methods rely on Start having run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace SpaceCraft
{
	public class PlayerAudio : MonoBehaviour
	{
		private float soundLoopTimeSteps = 0.5f;
		private List<AudioClip> _defaultStepsSounds = new List<AudioClip>();
		[SerializeField] public AudioSource soundContainerFootsteps;
		[SerializeField] public AudioSource soundContainerRecolt;
		[SerializeField] public AudioSource soundContainerConstruction;
		[SerializeField] public AudioSource soundContainerPlayer;
		[SerializeField] public AudioSource soundJetPack;
		[SerializeField] public AudioMixer recoltMixer;
		private AudioResourcesHandler audioResourcesHandler;
		private PlayerCanAct playerCanAct;
		private PlayerGroundRelation playerGroundRelation;
		private bool isMoving;
		private bool isRunning;
		private bool isPanting;
		private bool isUnderWater;
		private bool isTouchingWater;

		
		private void Start()
		{
			playerCanAct = GetComponent<PlayerCanAct>();
			playerGroundRelation = GetComponent<PlayerGroundRelation>();
			audioResourcesHandler = Managers.GetManager<AudioResourcesHandler>();
			soundContainerRecolt.clip = audioResourcesHandler.recoltSound;
			StartCoroutine(StepsLoop());
		}

		/// <summary>
		/// Runs for the life of the component. Each pass waits 0.5 s, less when running and more
		/// when swimming.
		/// </summary>
		private IEnumerator StepsLoop()
		{
			while(true)
			{
				float timeToAdd = soundLoopTimeSteps;
				if (isMoving) {
					// This empty list is the fallback when no surface matches or the player is not
					// grounded, and PlayRandomStep skips it.
					List<AudioClip> audioToPlay = _defaultStepsSounds;
					
					if (playerCanAct == null || playerCanAct.GetCanMove()) {
						if (isRunning) {
							// Running steps come every 0.5 / 1.5 ≈ 0.33 s.
							timeToAdd /= 1.5f;
						}

						if (isUnderWater) {
							// Integer Range excludes 12, so swim sounds come every 2.5 to 5.5 s,
							// or about 1.67 to 3.67 s when running.
							timeToAdd *= Random.Range(5, 12);
							audioToPlay = audioResourcesHandler.swimming;
						}
						else {
							if (playerGroundRelation.GetIsGrounded()) {
								// Touching water takes priority over the type of ground underfoot.
								if (isTouchingWater) {
									audioToPlay = audioResourcesHandler.walkOnWater;
								}
								else {
									if (playerGroundRelation.GetIsOnTerrain()) {
										audioToPlay = audioResourcesHandler.walkOnSand;
									}
									else if (playerGroundRelation.GetIsOnMetal()) {
										audioToPlay = audioResourcesHandler.walkOnMetal;
									}
									else if (playerGroundRelation.GetIsOnRocks()) {
										// Rocks reuse the sand clips.
										audioToPlay = audioResourcesHandler.walkOnSand;
									}
									else if (playerGroundRelation.GetIsOnWood()) {
										audioToPlay = audioResourcesHandler.walkOnWood;
									}
								}
							}
						}
						
						PlayRandomStep(audioToPlay);
					}
				}
				// When idle or unable to move, the loop just waits the base 0.5 s.
				yield return new WaitForSeconds(timeToAdd);
			}
		}

		private IEnumerator PantingLoop(float timeRepeat)
		{
			WaitForSeconds wait = new WaitForSeconds(timeRepeat);
			while(true)
			{
				yield return wait;
			}
		}

		public void PlayDie()
		{
		}

		public void PlayCreateGhost()
		{
			soundContainerConstruction.PlayOneShot(audioResourcesHandler.createGhost);
		}
		
		public void PlayBuildGhost()
		{
            soundContainerConstruction.PlayOneShot(audioResourcesHandler.buildGhost);
		}
				
		public void PlayDeconstruct()
		{
            soundContainerConstruction.PlayOneShot(audioResourcesHandler.buildGhost);
		}

		public void PlayConsumeWater()
		{
            soundContainerPlayer.PlayOneShot(audioResourcesHandler.playerConsumeWater);
		}				

		public void PlayConsumeHealth()
		{
			soundContainerPlayer.PlayOneShot(audioResourcesHandler.playerConsumeWater);
		}
				
		public void PlayConsumeOxygen()
		{
            soundContainerPlayer.PlayOneShot(audioResourcesHandler.playerConsumeOxygen);
		}
		
		public void PlayChangeTool()
		{
            soundContainerConstruction.PlayOneShot(audioResourcesHandler.changeTool);
		}
		
		public void PlayGrab()
		{
			soundContainerPlayer.PlayOneShot(audioResourcesHandler.playerGrab);
		}

		public void PlayFallDamage()
		{
			soundContainerPlayer.PlayOneShot(audioResourcesHandler.playerFallDamage);
		}
		
		public void PlayRecolt(bool _play, float _changeSpeedPercentage = 0)
		{
			if (_play)
			{
				// The pitch rises with the mining speed-up: 25 gives a pitch of 1.25 and a mixer
				// RecoltPitch of 1 / 1.25 = 0.8.
				soundContainerRecolt.pitch = 1 + (_changeSpeedPercentage / 100);
				recoltMixer.SetFloat("RecoltPitch", 1 / (1 + (_changeSpeedPercentage / 100)));
				soundContainerRecolt.Play();
			}
			else
			{
				soundContainerRecolt.Stop();
			}
		}
		
		public void PlayPlayerSound(AudioClip _audioClip)
		{
			soundContainerPlayer.PlayOneShot(_audioClip);
		}

		private void PlayRandomStep(List<AudioClip> _stepsArray)
		{
			if (_stepsArray.Count == 0)
			{
				return;
			}
			// Integer Range excludes Count, so any index in the list can be picked.
			AudioClip audioClip = _stepsArray[Random.Range(0, _stepsArray.Count)];
			soundContainerFootsteps.PlayOneShot(audioClip);
		}

		public void InputOnMove(Vector2 value)
		{
            isMoving = value.x != 0 || value.y != 0;
        }
		
		public void InputOnRun(float value)
        {
            // Only counts as running if the player is moving at the time of the run input, and
            // stopping does not reset it.
            isRunning = isMoving && value > 0;
		}

        public void InputOnJump(float value)
		{
		}
		
		public void SetIsPanting(bool _isPanting)
		{
			isPanting = _isPanting;
		}
		
		public void SetUnderWater(bool _isUnderWater)
		{
			isUnderWater = _isUnderWater;
		}
		
		public void SetTouchingWater(bool _isTouchingWater)
		{
			isTouchingWater = _isTouchingWater;
		}

		public void SetJetpacking(bool _isJetpacking)	
		{
			// Play only starts when the sound is not already playing, so repeated true calls do
			// not restart the loop.
			if (_isJetpacking && !soundJetPack.isPlaying)
			{
				soundJetPack.Play();
			}
			else if (!_isJetpacking)
			{
				soundJetPack.Stop();
			}
		}
		
	}
}
