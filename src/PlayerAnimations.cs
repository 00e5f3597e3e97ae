/*
 * Sets the player's Animator parameters for the storm, recolt, crash, construct and petting
 * animations. Each Animate method sets its bool at once. When given a positive time, it also
 * starts a coroutine that clears the bool after that many seconds. The default of -1 leaves the
 * bool set until it is called again with false. AnimatePet sets the Emote integer to petting and
 * resets it to 0 half a second later.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
	public class PlayerAnimations : MonoBehaviour
	{
		[SerializeField] public Animator animator;
		
		public void AnimateInStorm(bool isPlaying, float time = -1)
		{
			animator.SetBool("ActiveStorm", isPlaying);
			if (time > 0)
			{
                StartCoroutine(StopAnimation("ActiveStorm", time));
			}
		}
		
		public void AnimateRecolt(bool isPlaying, float time = -1)
		{
			animator.SetBool("Recolt", isPlaying);
			if (time > 0)
			{
                StartCoroutine(StopAnimation("Recolt", time));
			}
		}
				
		public void AnimateCrash(bool isPlaying, float time = -1)
		{
			animator.SetBool("Crash", isPlaying);
			if (time > 0)
			{
                StartCoroutine(StopAnimation("Crash", time));
			}
		}
		
		public void AnimateConstruct(bool isPlaying, float time = -1)
		{
			animator.SetBool("Construct", isPlaying);
			if (time > 0)
			{
				StartCoroutine(StopAnimation("Construct", time));
			}
		}

		public void AnimatePet()
		{
			// The enum is cast to the int the Animator parameter holds, and StopEmoteAnimation
			// later sets it back to 0.
			animator.SetInteger("Emote", (int)DataConfig.EmoticonsOtherPlayers.PETTING);
			StartCoroutine(StopEmoteAnimation(0.5f));
		}

		private IEnumerator StopAnimation(string name, float time)
		{
			yield return new WaitForSeconds(time);
			animator.SetBool(name, false);
		}
		
		private IEnumerator StopEmoteAnimation(float time)
		{
			yield return new WaitForSeconds(time);
			animator.SetInteger("Emote", 0);
		}
	}
}
