/*
 * Forwards the player's action input to every actionnable currently aimed at, as collected by the
 * PlayerAimController on the same object. Input is ignored while PlayerCanAct reports that the
 * player cannot move.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
	public class PlayerActionController : MonoBehaviour
	{
    
		private PlayerAimController playerAimController;
		private PlayerCanAct playerCanAct;
		
        private void Start()
        {
            playerAimController = GetComponent<PlayerAimController>();
            playerCanAct = GetComponent<PlayerCanAct>();
        }

        public void InputOnAction()
        {
            if (!playerCanAct.GetCanMove())
            {
                return;
            }
            // This is the aim controller's own list, cleared and refilled on its ray ticks, and
            // null entries are skipped.
            List<Actionnable> aimedActionnables = playerAimController.GetAimedActionnables();
            if (aimedActionnables is null)
            {
                return;
            }
            foreach (Actionnable actionnable in aimedActionnables)
            {
	            if (actionnable != null)
	            {
		            actionnable.OnAction();
	            }
            }
        }
    }
}
