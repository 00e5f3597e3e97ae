/*
 * Lets the player pick another teleporter and travel to it. SetTeleporter records the teleporter
 * used and the set of all teleporters, then lists every other one by its custom name or its
 * rounded position, while remembering where the current one sits in the set. A click maps the list
 * index back to the set, turns the player around, plays the activation effect, closes the windows
 * and, after 1.25 seconds, places the player at the destination. The set must keep its enumeration
 * order between listing and clicking, since the mapping works by position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace SpaceCraft
{
    /// <summary>
    /// This window manage the teleportation of a player between two teleporters
    /// </summary>  
    public class UiWindowTeleporter : UiWindow
    {
        #region fields
        /// <summary>
        /// Text field containing destinations
        /// </summary>  
        public UiClickList uiClickList;

        public GroupData teleporterGroup;

        public GameObject alertNoFuel;
        public GameObject alertNoTeleporter;

        public GroupList uiGroupList;

        /// <summary>
        /// Set in ShowTeleportersList; OnClickList indexes it by enumeration position.
        /// </summary>
        private HashSet<GameObject> _teleporters;
        private ActionnableInteractive _actionnableInteractive;
        private GameObject _teleporterToGo;
        private PlayerMainController _player;
        /// <summary>
        /// Position of the current teleporter in _teleporters, used to skip it when mapping a
        /// click.
        /// </summary>
        private int _currentIndex;

        #endregion

        public override DataConfig.UiType GetUiIdentifier() { _uiIdentifier = DataConfig.UiType.Teleporter; return _uiIdentifier; }



        public override void OnOpen()
        {
            base.OnOpen();
        }

        public void SetTeleporter(ActionnableInteractive actionnableInteractive, HashSet<GameObject> teleporters)
        {
            _actionnableInteractive = actionnableInteractive;
            _player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            alertNoTeleporter.SetActive(false);
            ShowTeleportersList(teleporters);
        }


        private void ShowTeleportersList(HashSet<GameObject> teleporters)
        {
            _teleporters = teleporters;
            uiClickList.ClearList();

            // A set of one holds only the current teleporter, so the alert shows and the list
            // stays empty.
            if (_teleporters.Count == 1)
            {
                alertNoTeleporter.SetActive(true);
                return;
            }

            List<string> list = new List<string>();
            int i = 0;
            foreach (GameObject t in _teleporters)
            {
                // The current teleporter is recognised by its child interactive matching the one
                // that opened the window.
                if (t.GetComponentInChildren<ActionnableInteractive>() != _actionnableInteractive)
                {
                    TextProxy textProxy = t.GetComponent<TextProxy>();
                    // Empty names and the placeholder "..." fall back to coordinates.
                    if (!string.IsNullOrEmpty(textProxy.GetText()) && string.CompareOrdinal(textProxy.GetText(), "...") != 0)
                    {
                        list.Add(textProxy.GetText());
                    }
                    else
                    {
                        list.Add(GetLabelViaPosition(t.transform.position));
                    }


                }
                else
                {
                    _currentIndex = i;
                }
                i++;
            }

            uiClickList.SetValues(list, OnClickList);
        }


        private void OnClickList(int indexOfElement)
        {

            // fix because of the ceter distance check in click list that make it avoid current teleporter
            if (indexOfElement >= _currentIndex)
            {
                indexOfElement = indexOfElement + 1;
            }
            
            _player.gameObject.transform.RotateAround(
                _player.transform.position, 
                _player.transform.up, 
                180);

            // taking back the world object reference
            _teleporterToGo = _teleporters.ElementAt(indexOfElement);
            _actionnableInteractive.OnActionInteractive(true);

            // The jump happens 1.25 seconds later, after the activation has started.
            Invoke(nameof(TeleportPlayer), 1.25f);
            Managers.GetManager<WindowsHandler>().CloseAllWindows();
        }


        private void TeleportPlayer()
        {
            _player.SetPlayerPlacement(
                _teleporterToGo.transform.position,
                _teleporterToGo.transform.rotation);
            
            ActionnableInteractive tchildActionnableInteractive = _teleporterToGo.GetComponentInChildren<ActionnableInteractive>();
            if (tchildActionnableInteractive != null)
            {
                // The destination's interactive, if it has one, also plays its activation.
                tchildActionnableInteractive.OnActionInteractive(true);
            }
            Managers.GetManager<MeshOccluderHandler>().SpeedUpProcess(5);
        }


        private string GetLabelViaPosition(Vector3 position)
        {
            // Rounded coordinates, e.g. (12.4, 3.6, -7.2) gives "12 : 4 : -7".
            return Mathf.Round(position.x) + " : " + Mathf.Round(position.y) + " : " + Mathf.Round(position.z);
        }

        public override void OnClose()
        {
            uiClickList.ClearList();
            base.OnClose();
        }
    }
}
