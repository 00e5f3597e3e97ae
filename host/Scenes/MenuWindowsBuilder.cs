using GameOptionsUtility;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The game's menu windows beside the pause menu, hidden until opened: the options window (its controls, and an apply
    // button that applies the options to the player and goes back to the pause menu).
    public static class MenuWindowsBuilder
    {
        public static void Build(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowOptions", windows, false);
            UiWindowOptions options = window.AddComponent<UiWindowOptions>();
            options.title = Ui.Text("Title", window, "Options");
            OptionsBuilder.Build(window);
            UnityEngine.UI.Button apply = Ui.Button("Apply", window, GameOptions.Apply, "Apply");
            UnityEngine.StandIn.PersistentCalls.Add(apply.onClick, options.OnApplySettings);
        }
    }
}
