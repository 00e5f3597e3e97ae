/*
 * Shows a compass strip that scrolls with the active player's yaw, but only while the player has
 * the compass chip.
 */
using SpaceCraft;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class CanvasCompass : MonoBehaviour
    {
        public RawImage compass;
        GameObject _player = null;
        void Awake()
        {
            // It starts hidden and disabled, so Update runs only after SetStatus(true) is called
            // from outside.
            SetStatus(false);
        }

        private void OnEnable()
        {
            if (_player != null)
            {
                bool hasCompassChip = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerEquipment().GetHasCompassChip();
                SetStatus(hasCompassChip);
            }
        }
        public void SetStatus(bool show)
        {
            compass.gameObject.SetActive(show);
            enabled = show;
        }


        // Update is called once per frame
        void Update()
        {

            if (_player == null && Managers.GetManager<PlayersManager>().GetActivePlayerController() != null)
            {
                _player = Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject;
                // Re-checks the chip once the player is found, which may disable this component
                // again.
                OnEnable();
            }
            if (_player != null)
            {
                // Yaw maps to a horizontal UV offset: 90 degrees gives 0, 180 gives .25, and 0
                // gives -.25.
                compass.uvRect = new Rect((_player.transform.localEulerAngles.y - 90) / 360f, 0, 1f, 1f);
            }

        }
    }
}
