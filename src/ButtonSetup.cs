/*
 * Sets this object's Image to an input icon each time the component is enabled. The icon name
 * comes from the assigned input action's binding display string, or from the serialized name when
 * no action is set. That name is then looked up in GamepadRuntimeConfig's icon set.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    
    public class ButtonSetup : MonoBehaviour
    {
        [SerializeField] private string _name;
        [SerializeField] private InputActionReference _input;
        private void OnEnable()
        {
            if (GamepadRuntimeConfig.Instance == null)
                return;
            
            string actionName = _name;
            Sprite actionSprite;
            if (_input != null)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                // Only the last binding is read, the device layout output is ignored, and the
                // display string replaces _name.
                _input.action.GetBindingDisplayString(_input.action.bindings.Count-1, out string deviceLayout, out actionName);
#pragma warning restore CS0618 // Type or member is obsolete
            }
                
            // Any missing piece (no config, empty name, unknown icon, no Image) leaves the current
            // sprite unchanged.
            if (string.IsNullOrEmpty(actionName))
                return;
            actionSprite = GamepadRuntimeConfig.Instance.GetIcons().GetButtonSprite(actionName);
            if (actionSprite == null)
                return;
            Image image = GetComponent<Image>();
            if (image != null)
                image.sprite = actionSprite;
        }
    }
}
