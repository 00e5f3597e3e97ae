/*
 * Shows one inventory slot for a world object. SetDisplay binds the object and sets up hover
 * behaviour, the optional drop icon and genetic trait info. While enabled, Update polls the
 * object's lock stage each frame and feeds it to the lock icon's fill. Once the object is locked,
 * Update dims the slot, shows the locked overlay and stops polling. EnableRefreshDisplay turns
 * polling back on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class InventoryBlock : MonoBehaviour
    {
        public Image groupImage;
        public Image lockBigIcon;
        public Image authorizedIcon;
        public GameObject lockedImage;
        public GameObject dropIcon;
        public GameObject logisticIcon;
        public GeneticTraitInfoDisplayer geneticTraitInfoDisplayer;
        /// <summary>
        /// The object shown here. While it is null, Update has nothing to poll and disables itself.
        /// </summary>
        private WorldObject worldObject;

        void Start()
        {
            SetLockingStatus(0);
            lockedImage.SetActive(false);
            dropIcon.SetActive(false);
            // An empty slot hides its genetic trait info.
            if (worldObject == null && geneticTraitInfoDisplayer != null)
                geneticTraitInfoDisplayer.gameObject.SetActive(false);
        }

        public void SetDisplay(WorldObject _worldObject, GroupInfosDisplayerBlocksSwitches _infosDisplayerBlockSwitches, bool _showDropIcon = false)
        {
            // Start is called by hand to reset the lock fill, locked overlay and drop icon before
            // the new object is bound.
            Start();
            worldObject = _worldObject;
            groupImage.sprite = worldObject.GetGroup().GetImage();
            groupImage.color = new Color(1, 1, 1, 1);

            gameObject.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(worldObject.GetGroup(), _infosDisplayerBlockSwitches, new Vector2(), worldObject);
            gameObject.AddComponent<EventHoverIncrease>().SetHoverGroupEvent();

            dropIcon.SetActive(_showDropIcon);
            if (_showDropIcon)
            {
                gameObject.AddComponent<EventHoverShowHide>().SetHoverShowHide(new System.Collections.Generic.List<GameObject> { dropIcon });
                dropIcon.AddComponent<EventHoverIncrease>().SetHoverGroupEvent();
            }

            authorizedIcon.gameObject.SetActive(false);

            if (geneticTraitInfoDisplayer != null)
            {
                DataConfig.GeneticTraitType geneticTraitType = worldObject.GetGeneticTraitType();
                // The trait panel is visible only when the object has a trait other than Null. It
                // is still given the object in every case.
                geneticTraitInfoDisplayer.gameObject.SetActive(geneticTraitType != DataConfig.GeneticTraitType.Null);
                geneticTraitInfoDisplayer.SetGeneticsDisplayWorldObject(worldObject);
            }

        }

        public void SetAuthorizedGroupIcon(Sprite _authorizedGroupSprite)
        {
            // A null sprite hides the authorized icon, and any other sprite shows it.
            if (_authorizedGroupSprite != null)
            {
                authorizedIcon.gameObject.SetActive(true);
                authorizedIcon.sprite = _authorizedGroupSprite;
            }
            else
            {
                authorizedIcon.gameObject.SetActive(false);
            }
        }

        public GameObject GetDropIcon()
        {
            return dropIcon;
        }
        void Update()
        {
            // No object or a lock stage of 0 means there is no lock progress to show, so polling
            // stops.
            if (worldObject == null || worldObject.GetLockStage() == 0)
            {
                enabled = false;
                return;
            }

            // A fully locked object is drawn once in its final state, and then polling stops.
            if (worldObject.GetIsLockedInInventory())
            {
                LockBlock();
                enabled = false;
            }
            else
            {
                // The lock stage is used directly as the fill amount, which Image clamps to 0–1.
                SetLockingStatus(worldObject.GetLockStage());
            }

        }
        public void EnableRefreshDisplay()
        {
            enabled = true;
        }

        void LockBlock()
        {
            groupImage.color = new Color(1, 1, 1, 0.5f);
            lockedImage.SetActive(true);
        }

        public void SetLockingStatus(float _fillAmount)
        {
            lockBigIcon.fillAmount = _fillAmount;
        }

        public void SetLogisticStatus(bool _isActive)
        {
            logisticIcon.SetActive(_isActive);
        }

    }
}
