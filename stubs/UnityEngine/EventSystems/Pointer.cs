// Host API of the stand-in engine (no Unity counterpart): the mouse pointer that tests and the host click UI objects with.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    // The mouse in the menus, as the EventSystem passes its events on: a click on a UI object reaches the click
    // handlers of that object, or of its nearest parent that has some (a Button's onClick, an EventTrigger's entry);
    // entering and leaving an object reach its enter and exit handlers the same way.
    // What a handler throws is logged, and the others still run.
    public static class Pointer
    {
        public static void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            Send<IPointerClickHandler>(target, button, handler => handler.OnPointerClick);
        }

        public static void Enter(GameObject target)
        {
            Send<IPointerEnterHandler>(target, PointerEventData.InputButton.Left, handler => handler.OnPointerEnter);
        }

        public static void Exit(GameObject target)
        {
            Send<IPointerExitHandler>(target, PointerEventData.InputButton.Left, handler => handler.OnPointerExit);
        }

        private static void Send<THandler>(GameObject target, PointerEventData.InputButton button, Func<THandler, Action<PointerEventData>> call)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.button = button;
            for (Transform current = target.transform; current != null; current = current.parent)
            {
                THandler[] handlers = current.GetComponents<THandler>();
                if (handlers.Length > 0)
                {
                    foreach (THandler handler in handlers)
                    {
                        try
                        {
                            call(handler)(eventData);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                    return;
                }
            }
        }
    }
}
