/*
 * Displays the active player's backpack and equipment inventories side by side, plus the token
 * count when trading is activated.
 */
using UnityEngine;
using TMPro;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class UiWindowEquipment : UiWindow
    {
        public GameObject       playerInventoryContainer;
        public GameObject       equipmentInventoryContainer;
        public GameObject       terraTokensContainer;
        public TextMeshProUGUI  currentTokens;

        public override UiType GetUiIdentifier()
        {
            _uiIdentifier = UiType.Equipment;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            Inventory playerInventory = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory();

            // Without a backpack inventory the window closes at once, and base.OnOpen is never
            // reached.
            if (playerInventory == null)
            {
                OnClose();
                return;
            }

            playerInventory.DisplayIn(playerInventoryContainer, false, false, false, false);
            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerEquipment().GetInventory().DisplayIn(equipmentInventoryContainer, false, true, false, false);

            // The token container is visible only while trading is activated, but the count text
            // is set either way.
            terraTokensContainer.SetActive(TokensHandler.Instance.GetIsTradingActivated());
            currentTokens.text = TokensHandler.Instance.GetTokensNumber().ToString();

            base.OnOpen();
        }

        public override void OnClose()
        {
            base.OnClose();
        }
    }
}
