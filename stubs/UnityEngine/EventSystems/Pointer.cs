// Host API of the stand-in engine (no Unity counterpart): the mouse pointer that tests and the host click UI objects with.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    // The mouse in the menus, as the EventSystem passes its clicks on: a left click on a UI object reaches the click
    // handlers of that object, or of its nearest parent that has some (a Button's onClick, an EventTrigger's entry).
    // What a handler throws is logged, and the others still run.
    public static class Pointer
    {
        public static void Click(GameObject target)
        {
            PointerEventData click = new PointerEventData(EventSystem.current);
            click.button = PointerEventData.InputButton.Left;
            for (Transform current = target.transform; current != null; current = current.parent)
            {
                IPointerClickHandler[] handlers = current.GetComponents<IPointerClickHandler>();
                if (handlers.Length > 0)
                {
                    foreach (IPointerClickHandler handler in handlers)
                    {
                        try
                        {
                            handler.OnPointerClick(click);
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
