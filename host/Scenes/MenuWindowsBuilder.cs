using System.Collections.Generic;
using GameOptionsUtility;
using TMPro;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The game's menu windows beside the pause menu, hidden until opened: the options window (its controls, and an apply
    // button that applies the options to the player and goes back to the pause menu) and the feedback window (its kind,
    // and the form sent to the feedback service, which hides the window's title and kind for the frame of the sending).
    public static class MenuWindowsBuilder
    {
        // The feedback service's address, as the scene sets it on the form (the web services' stand-in, stubs/WebServices).
        public const string FeedbackUrl = "http://127.0.0.1:4000/feedback?report=";

        public static void Build(GameObject windows)
        {
            BuildOptions(windows);
            BuildFeedback(windows);
        }

        private static void BuildOptions(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowOptions", windows, false);
            UiWindowOptions options = window.AddComponent<UiWindowOptions>();
            options.title = Ui.Text("Title", window, "Options");
            OptionsBuilder.Build(window);
            UnityEngine.UI.Button apply = Ui.Button("Apply", window, GameOptions.Apply, "Apply");
            UnityEngine.StandIn.PersistentCalls.Add(apply.onClick, options.OnApplySettings);
        }

        private static void BuildFeedback(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowFeedback", windows, false);
            UiWindowFeedback feedback = window.AddComponent<UiWindowFeedback>();
            feedback.title = Ui.Text("Title", window, "Feedback");
            feedback.dropDown = Ui.Node("Kind", window).AddComponent<TMP_Dropdown>();
            feedback.dropDown.AddOptions(new List<string> { "Bug", "Suggestion", "Other" });
            Ui.Text("Label", feedback.dropDown.gameObject, "Bug");
            Ui.Node("Arrow", feedback.dropDown.gameObject);
            Ui.Node("Template", feedback.dropDown.gameObject, false);
            feedback.toHideOnScreenshot = new List<GameObject> { feedback.title.gameObject, feedback.dropDown.gameObject };
            GameObject formObject = Ui.Node("Form", window);
            TrelloForm form = formObject.AddComponent<TrelloForm>();
            form.titleInput = Ui.Node("FeedbackTitle", formObject).AddComponent<TMP_InputField>();
            form.descriptionInput = Ui.Node("FeedbackText", formObject).AddComponent<TMP_InputField>();
            Serialized.Set(form, "_urlFeedback", FeedbackUrl);
            Ui.Button("Send", formObject, form.SendForm, "Send");
        }
    }
}
