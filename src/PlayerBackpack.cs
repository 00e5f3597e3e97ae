/*
 * Holds the player's Inventory reference, which stays null until SetInventory is called.
 */
using UnityEngine;

namespace SpaceCraft
{
	public class PlayerBackpack : MonoBehaviour
	{
		private Inventory playerInventory;

		public Inventory GetInventory()
		{
			return playerInventory;
		}
		
		public void SetInventory(Inventory _playerInventory)
		{
			playerInventory = _playerInventory;
		}
	}
}
