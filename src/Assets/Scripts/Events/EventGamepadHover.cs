/*
 * Stores a hover callback with its world object, group and reference integer, and invokes it with
 * those values when the controller moves onto this element. Nothing happens if no callback was
 * set.
 */
using System;

namespace SpaceCraft
{
    using UnityEngine;

    public class EventGamepadHover : MonoBehaviour
    {
        Action<WorldObject, Group, int> _callback;
        WorldObject _worldObject;
        Group _group;
        int _referenceInt;

        public void SetEventGamepadHover(Action<WorldObject, Group, int> callBack = null, Group group = null, WorldObject worldObject = null, int referenceInt = 0)
        {
            _callback = callBack;
            _worldObject = worldObject;
            _group = group;
            _referenceInt = referenceInt;
        }

        public void OnControllerHover()
        {
            _callback?.Invoke(_worldObject, _group, _referenceInt);
        }
    }
}
