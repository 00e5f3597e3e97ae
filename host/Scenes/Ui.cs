using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // Small makers of UI objects (a RectTransform under a parent, with a text, an image or a slider).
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
    }
}
