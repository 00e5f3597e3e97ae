/*
 * Controls the visibility of three things: a list of HUD objects, the local player's first-person
 * body, and player name labels. SetUi switches the listed objects and also sets two static hide
 * flags, which are read elsewhere, to the opposite value. Start registers PlayersManager callbacks
 * that fill in the body reference and apply the current name setting.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class VisualsToggler : MonoBehaviour
    {
    
        public System.Collections.Generic.List<GameObject> uisToHide;
        private bool _nameVisibility = true;
        private GameObject _handObjectsToHide = null;

        // Start is called before the first frame update
        void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                // This is resolved only once the local player exists, so ToggleHand and SetHand
                // need this callback to have run first.
                _handObjectsToHide = Managers.GetManager<PlayersManager>().GetActivePlayerController().transform.Find("Camera/Body").gameObject;
            });
            Managers.GetManager<PlayersManager>().RegisterToPlayerStarted((player) =>
            {
                // Players that start later still get the current name setting, so an earlier
                // toggle applies to them too.
                player.SetNameVisibility(_nameVisibility);
            });

            MachineBeaconUpdater.HideBeacons = false;
            TextWorldDisplayer.HideText = false;

        }

        public bool IsHidden()
        {
            return TextWorldDisplayer.HideText;
        }
        public void ToggleUi()
        {
            // The first listed object's active state stands for the whole set, so the list must
            // not be empty.
            SetUi(!uisToHide[0].activeSelf);
        }
        public void ToggleHand()
        {
            SetHand(!_handObjectsToHide.activeSelf);
        }
        public void TogglePlayerNames()
        {
            _nameVisibility = !_nameVisibility;
            foreach (PlayerMainController player in Managers.GetManager<PlayersManager>().playersControllers)
            {
                if (player != null)
                {
                    player.SetNameVisibility(_nameVisibility);
                }
            }
        }

        /// <summary>
        /// Despite the parameter name, true shows the objects and clears both static hide flags,
        /// while false hides them and sets the flags.
        /// </summary>
        public void SetUi(bool _tohide)
        {
            foreach (GameObject hides in uisToHide)
            {
                if (hides != null)
                {
                    hides.SetActive(_tohide);
                }
            }

            MachineBeaconUpdater.HideBeacons = !_tohide;
            TextWorldDisplayer.HideText = !_tohide;

        }
        public void SetHand(bool _tohide)
        {  
            _handObjectsToHide.SetActive(_tohide);
        }
    }
}
