/*
 * Unlocks one achievement when the active player's collider enters this object's trigger. The
 * player's collider is looked up on first use and then cached in a static field shared by every
 * instance.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Video;

namespace SpaceCraft
{
	[RequireComponent(typeof(Collider))]
	public class AchievementLocation : MonoBehaviour
	{

		public AchievementsData.Ids achievementToUnlock;
		/// <summary>
		/// Shared by all instances, so the player's collider is fetched only once. A null value
		/// means it has not been found yet.
		/// </summary>
		static Collider playerCollider;

		private void OnTriggerEnter(Collider other)
		{

			if (playerCollider == null)
			{
				playerCollider = Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject.GetComponent<Collider>();
			}

			// Any other collider entering the trigger is ignored. This also covers the case where
			// the player has no collider.
			if (playerCollider == null || other != playerCollider)
			{
				return;
			}

			Managers.GetManager<AchievementsHandler>().UnlockAchievemement(achievementToUnlock);
		}
	}
}
