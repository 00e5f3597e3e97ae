using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    // Shows on a player's body the equipment they wear: the backpack and jetpack of their tier (none at tier 0) and their skin.
    public class PlayerUpdateVisualEquipment : MonoBehaviour
    {
        public List<GameObject> backpacksByTier = new List<GameObject>();
        public List<GameObject> jetpacksByTier = new List<GameObject>();
        public List<GameObject> skinsByIndex = new List<GameObject>();

        public void UpdateEquipements(short backpackTier, short jetpackTier, short skinIndex)
        {
            ShowOnly(backpacksByTier, backpackTier - 1);
            ShowOnly(jetpacksByTier, jetpackTier - 1);
            ShowOnly(skinsByIndex, skinIndex >= 0 && skinIndex < skinsByIndex.Count ? skinIndex : 0);
        }

        private static void ShowOnly(List<GameObject> visuals, int index)
        {
            for (int i = 0; i < visuals.Count; i++)
            {
                if (visuals[i] != null)
                {
                    visuals[i].SetActive(i == index);
                }
            }
        }
    }
}
