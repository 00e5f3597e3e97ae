/*
 * Holds the callbacks and context a UI element needs for gamepad use, and runs the matching
 * callback when a controller action is routed to it. SetEventGamepadAction stores the world
 * object, group and reference integer that every callback receives, and adds a Button only when a
 * controller selection needs one. The Get methods let the caller check which actions the element
 * supports before it dispatches through OnControllerAction.
 */
using System;

namespace SpaceCraft
{
    using UnityEngine;
    using UnityEngine.UI;

    public class EventGamepadAction : MonoBehaviour
    {
        Action<WorldObject, Group, int> _callBackAction;
        Action<WorldObject, Group, int> _callBackConsume;
        Action<WorldObject, Group, int> _callBackDrop;
        Action<WorldObject, Group, int> _callBackPin;
        WorldObject _worldObject;
        Group _group;
        int _referenceInt;

        public void SetEventGamepadAction(Action<WorldObject, Group, int> callBackAction = null, Group group = null, WorldObject worldObject = null, int referenceInt = 0, Action<WorldObject, Group, int> callBackConsume = null, Action<WorldObject, Group, int> callBackDrop = null, Action<WorldObject, Group, int> callBackPin = null)
        {
            _callBackAction = callBackAction;
            _callBackConsume = callBackConsume;
            _callBackDrop = callBackDrop;
            _callBackPin = callBackPin;
            _worldObject = worldObject;
            _group = group;
            _referenceInt = referenceInt;
            
            // An existing Button is kept but enabled only while a controller is in use. Without
            // one, a Button is added only in controller mode, with the gamepad selection colour
            // and the first Image on this object or its children as its target.
            if (GetComponent<Button>() != null)
            {
                GetComponent<Button>().enabled = GamepadConfig.Instance.GetIsUsingController();
            }
            else
            {
                if (!GamepadConfig.Instance.GetIsUsingController())
                {
                    return;
                }
                Button btn = gameObject.AddComponent<Button>();
                ColorBlock c = btn.colors;
                c.selectedColor = GameConfig.gamepadSelectedColor;
                btn.colors = c;
                btn.targetGraphic = gameObject.GetComponentInChildren<Image>();
            }
        }

        public bool GetCanAction()
        {
            return _callBackAction != null;
        }

        public Group GetGroup()
        {
            return _group;
        }
        
        public bool GetCanConsume()
        {
            return _callBackConsume != null;
        }
        
        public bool GetCanDrop()
        {
            return _callBackDrop != null;
        }

        public int GetReferenceInt()
        {
            return _referenceInt;
        }

        /// <summary>
        /// An action with no stored callback does nothing, except Action, which still fires the
        /// Button's onClick.
        /// </summary>
        public void OnControllerAction(DataConfig.ControllerActions action)
        {
            switch (action)
            {
                case DataConfig.ControllerActions.Action:
                    // Action runs the stored callback and then the Button's own onClick listeners,
                    // so the press also behaves like a click.
                    _callBackAction?.Invoke(_worldObject, _group, _referenceInt);
                    gameObject.GetComponent<Button>().onClick?.Invoke();
                    break;
                case DataConfig.ControllerActions.Consume:
                    _callBackConsume?.Invoke(_worldObject, _group, _referenceInt);
                    break;
                case DataConfig.ControllerActions.Drop:
                    _callBackDrop?.Invoke(_worldObject, _group, _referenceInt);
                    break;
                case DataConfig.ControllerActions.Pin:
                    _callBackPin?.Invoke(_worldObject, _group, _referenceInt);
                    break;
            }
        }
    }
}
