using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceCraft
{
    /// <summary>
    /// Used to update a text component with an action's value
    /// </summary>
    public class UpdateInputBindingText : MonoBehaviour
    {
        [SerializeField] private InputActionReference _action = default;

        private void OnEnable()
        {
            if (_action == null)
            {
                return;
            }

            // Only binding index 0 is shown. Because it is read on each enable, a rebinding
            // appears the next time the object is enabled.
            GetComponent<TMPro.TMP_Text>().text = _action.action.GetBindingDisplayString(0);
        }
    }
}
