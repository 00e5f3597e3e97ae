/*
 * Fills a grid with one clickable text item per string, each cloned from a hidden template. The
 * chosen item's index goes to a single callback, from either a pointer click or a gamepad action.
 * Each SetValues call empties the grid and replaces the callback.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceCraft
{
  public class UiClickList : MonoBehaviour
  {
    public GameObject grid;
    public GameObject itemTemplate;
    private Action<int> _callback;

    public void SetValues(List<string> stringsValues, Action<int> callback) {
      bool selectWithGamepad = true;
      ClearList();
      _callback = callback;
      foreach(string stringValue in stringsValues) {
        GameObject newItem = Instantiate(itemTemplate);
        newItem.transform.SetParent(grid.transform);
        newItem.SetActive(true);
        newItem.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
        newItem.GetComponentInChildren<TextMeshProUGUI>().text = stringValue;
        // The index comes from IndexOf, so duplicate strings all report the index of their first
        // occurrence.
        EventsHelpers.AddTriggerEvent(newItem, EventTriggerType.PointerClick, OnItemClicked, _intValue: stringsValues.IndexOf(stringValue));
        newItem.AddComponent<EventGamepadAction>().SetEventGamepadAction(OnItemGamepadAction, referenceInt: stringsValues.IndexOf(stringValue));
        newItem.AddComponent<EventFixScrollRect>();
        // Only the first item created is selected for the controller.
        if(selectWithGamepad) { Managers.GetManager<WindowsGamepadHandler>().SelectForController(newItem); selectWithGamepad = false; }
      }
    }
    public void ClearList() { itemTemplate.SetActive(false);  GameObjects.DestroyAllChildren(grid); }
    private void OnItemClicked(EventTriggerCallbackData _eventTriggerCallbackData) { _callback(_eventTriggerCallbackData.intValue); }
    private void OnItemGamepadAction(WorldObject wo, Group group, int index) { _callback(index); }
  }
}
