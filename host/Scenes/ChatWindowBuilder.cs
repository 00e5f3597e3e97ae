using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The chat window (UiWindowChat): its content (the input field, the gamepad's send button), the scrolled list of
    // messages beside it on the HUD (a message is written while the window may be hidden) and the line made for each
    // message. It starts active, as in the scene: its Awake hides it and listens to the chat once the local player is in.
    public static class ChatWindowBuilder
    {
        public static void Build(GameObject windows, PlayerControls controls)
        {
            GameObject window = Ui.Node("UiWindowChat", windows);
            UiWindowChat chat = window.AddComponent<UiWindowChat>();
            GameObject content = Ui.Node("Content", window);
            GameObject scrollView = Ui.Node("ChatMessages", windows);
            scrollView.AddComponent<ScrollRect>();
            GameObject textContent = Ui.Node("Messages", scrollView);
            Ui.Node("Top", textContent);
            Serialized.Set(chat, "_content", content);
            Serialized.Set(chat, "_scrollView", scrollView);
            Serialized.Set(chat, "_textContent", textContent);
            Serialized.Set(chat, "_inputField", Ui.Node("ChatInput", content).AddComponent<TMP_InputField>());
            Serialized.Set(chat, "_gamepadSendButton", Ui.Node("GamepadSend", content, false));
            Serialized.Set(chat, "_textField", Objects.CreatePrefab("ChatLine", root =>
            {
                root.AddComponent<RectTransform>();
                Ui.Text("Text", root);
            }));
            Serialized.Set(chat, "_inputSendText", controls.Reference("PressEnter"));
            Serialized.Set(chat, "_inputNavigation", controls.Reference("Navigate"));
        }
    }
}
