/*
 * Holds named button sprites. GetButtonSprite returns the first entry whose name matches by
 * ordinal comparison, or null when none does, so with duplicate names the earliest entry wins.
 */
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "IconsConfiguration", menuName = "Planet Crafter/IconsConfiguration", order = 0)]
    public class IconsConfiguration : ScriptableObject
    {
        [SerializeField] private System.Collections.Generic.List<ButtonData> _buttons;

        public Sprite GetButtonSprite(string name)
        {
            foreach (var button in _buttons)
                if (string.CompareOrdinal(button.name, name) == 0)
                    return button.icon;
            return null;
        }

        [System.Serializable]
        public struct ButtonData
        {
            public string name;
            public Sprite icon;
        }
    }
}
