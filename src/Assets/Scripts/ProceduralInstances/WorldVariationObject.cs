/*
 * Shows or hides content for a world variation. It either toggles its own GameObject or, when
 * wholeGameObject is off, sets whenEnabled to the state and whenDisabled to the opposite. It
 * starts disabled unless a WorldVariation has already set its state.
 */
using UnityEngine;


namespace SpaceCraft
{
    public class WorldVariationObject : MonoBehaviour
    {
        [Tooltip("A world variation object is a gameobject that is either shown or not. It has two potential states:  \n \nBy default, it will be disabled.  \n If it's added to a WorldVariation component, it will be shown or not depending on the world variation conditions")]
        public bool hoverForInformations;
        [Tooltip("If checked, the script will only enable/disable the whole gameObject. If not, the script will use whenEnabled & whenDisabled arrays of objects")]
        public bool wholeGameObject = true;
        public GameObject whenEnabled;
        public GameObject whenDisabled;

        public bool isEnabled;
        private bool isEnabledViaScript;

        /// <summary>
        /// Awake on an inactive object runs when it is first activated, which
        /// SetWorldRandomObjectStatus(true) can cause. The flag stops that Awake from undoing the
        /// chosen state.
        /// </summary>
        void Awake()
        {
            if (isEnabledViaScript) {
                return;
            }
            DisableWorldRandomObject();
        }
        
        public void SetWorldRandomObjectStatus(bool enabled) 
        {
            isEnabledViaScript = true;
            isEnabled = enabled;
            SetEnabledStatus();
        }

        public bool GetIsEnabled() 
        {
            return isEnabled;
        }

        private void SetEnabledStatus()
        {
            // With wholeGameObject off, null targets are skipped and this object's own active
            // state is left unchanged.
            if (wholeGameObject) 
            {
                gameObject.SetActive(isEnabled);
            } else {
                if (whenEnabled != null) 
                {
                    whenEnabled.SetActive(isEnabled);
                }
                if (whenDisabled != null)
                {
                    whenDisabled.SetActive(!isEnabled);
                }
            }
        }

        /// <summary>
        /// Unlike SetWorldRandomObjectStatus, these two do not set the flag that Awake checks.
        /// </summary>
        public void EnableWorldRandomObject() 
        {
            isEnabled = true;
            SetEnabledStatus();
        }

        public void DisableWorldRandomObject()
        {
            isEnabled = false;
            SetEnabledStatus();
        }
    }
}
