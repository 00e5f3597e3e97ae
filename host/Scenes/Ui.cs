using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // Small makers of UI objects (a RectTransform under a parent, with a text, an image, a slider or a button) and of
    // their pointer events.
    public static class Ui
    {
        public static GameObject Node(string name, GameObject parent, bool active = true)
        {
            GameObject node = new GameObject(name);
            node.AddComponent<RectTransform>();
            if (parent != null)
            {
                node.transform.SetParent(parent.transform, false);
            }
            node.SetActive(active);
            return node;
        }

        public static GameObject Canvas(string name, GameObject parent = null)
        {
            GameObject canvas = Node(name, parent);
            canvas.AddComponent<Canvas>();
            return canvas;
        }

        public static TextMeshProUGUI Text(string name, GameObject parent, string text = "")
        {
            TextMeshProUGUI label = Node(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        public static Image Image(string name, GameObject parent)
        {
            return Node(name, parent).AddComponent<Image>();
        }

        public static Slider Slider(string name, GameObject parent)
        {
            return Node(name, parent).AddComponent<Slider>();
        }

        // A button whose onClick calls onClick (a call set in the editor), with its label as a child text.
        // A pointer event of the node (EventTrigger): its calls are added to the returned event.
        public static EventTrigger.TriggerEvent Trigger(GameObject node, EventTriggerType type)
        {
            EventTrigger trigger = node.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = node.AddComponent<EventTrigger>();
            }
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            trigger.triggers.Add(entry);
            return entry.callback;
        }

        public static Button Button(string name, GameObject parent, UnityAction onClick, string label = "")
        {
            Button button = Node(name, parent).AddComponent<Button>();
            PersistentCalls.Add(button.onClick, onClick);
            Text("Label", button.gameObject, label);
            return button;
        }
    }
}
