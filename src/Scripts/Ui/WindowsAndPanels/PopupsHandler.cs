/*
 * Queues popups for unlocked blueprints, new messages and gained tokens and shows them one at a
 * time through a PopupDisplayer. The public methods only build a PopupData with localized text and
 * a 5 second display time and append it. A coroutine started in Start checks the queue once per
 * second, shows the head when the displayer is idle or the head forces display, then removes it
 * and plays the alert sound. In trailer builds nothing is shown, though the queue keeps growing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class PopupsHandler : MonoBehaviour
    {
        public PopupDisplayer popupDisplayer;
        public AudioSource soundContainerAlert;
        public Sprite newMessageIcon;
        public Sprite tokensIcon;

        private List<PopupData> popupsToPop = new List<PopupData>();
        private AudioResourcesHandler audioResourcesHandler;

        private void Start()
        {
            audioResourcesHandler = Managers.GetManager<AudioResourcesHandler>();
            StartCoroutine(TryToDisplayPopup(1f));
        }

        public void PopNewUnlockable(Group _group, bool _forceDisplayImmediate = false)
        {
            var popup = new PopupData(_group.GetImage(), Localization.GetLocalizedString("Alert_new_blueprint_unlocked") + " : " + Readable.GetGroupName(_group), 5f, _forceDisplayImmediate);
            AddToList(popup);
        }

        public void PopupNewMessage()
        {
            var popup = new PopupData(newMessageIcon, Localization.GetLocalizedString("Alert_new_message"), 5f);
            AddToList(popup);
        }

        public void PopupNewTokens(int _number)
        {
            // Token popups always force display, so they interrupt whatever popup is showing.
            var popup = new PopupData(tokensIcon, Localization.GetLocalizedString("Alert_new_tokens_gained") + " : " + _number.ToString(), 5f, true);
            AddToList(popup);
        }

        private void AddToList(PopupData _popup)
        {
            popupsToPop.Add(_popup);
        }

        private IEnumerator TryToDisplayPopup(float timeRepeat)
        {
            while(true)
            {
                if (!GameConfig.IsTrailerBuild)
                {
                    if (popupsToPop.Count > 0)
                    {
                        // The head is shown when no popup is visible, or immediately when its
                        // force flag is set; a forced popup hides the current one first. Example:
                        // a token popup queued while a message is shown replaces it on the next
                        // check.
                        if (!popupDisplayer.GetIsActivePopup() || popupsToPop[0].forceDisplayImmediate)
                        {
                            if (popupsToPop[0].forceDisplayImmediate)
                            {
                                popupDisplayer.HideNow();
                            }
                            popupDisplayer.Pop(popupsToPop[0]);
                            popupsToPop.RemoveAt(0);
                            soundContainerAlert.PlayOneShot(audioResourcesHandler.alertUnlockableUnlocked);
                        }
                    }
                }
                // WaitForSeconds uses scaled time, so the queue does not advance while
                // Time.timeScale is 0.
                yield return new WaitForSeconds(timeRepeat);
            }
        }
    }
}
