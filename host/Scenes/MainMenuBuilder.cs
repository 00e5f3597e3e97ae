using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The main menu's pages and their buttons, as the Intro scene wires them to Intro: the base page (play, options,
    // multiplayer, quit), the social corner's links, the saves list, the options page and the multiplayer page, each with its back button.
    public static class MainMenuBuilder
    {
        public static void Build(Intro intro)
        {
            Localized(Ui.Button("Play", intro.baseContainer, intro.ShowSaveFilesList), "Menu_Play");
            Localized(Ui.Button("Options", intro.baseContainer, intro.ShowOptionsMenu), "Menu_Options");
            PersistentCalls.Add(intro.multiplayerButton.AddComponent<Button>().onClick, intro.ShowMultiplayerMenu);
            Localized(Ui.Button("Quit", intro.baseContainer, intro.OnQuit), "Menu_Quit");

            PersistentCalls.Add(intro.steamButton.AddComponent<Button>().onClick, intro.OnClickSteam);
            Ui.Button("Twitter", intro.socialCorner, intro.OnClickTwitter);
            Ui.Button("Youtube", intro.socialCorner, intro.OnClickYoutube);
            Ui.Button("Update", intro.socialCorner, intro.OnClickUpdate);
            Ui.Button("DLC", intro.DLCCanvas, intro.OnClickDLC);

            Localized(Ui.Button("Back", intro.saveFilesContainer, intro.ShowMainMenu), "Menu_Back");
            OptionsBuilder.Build(intro.optionsMenu);
            Localized(Ui.Button("Back", intro.optionsMenu, intro.ShowMainMenu), "Menu_Back");
            Localized(Ui.Button("Back", intro.multiplayerMenu, intro.ShowMainMenu), "Menu_Back");
        }

        // The button's label shows the translation of the key.
        private static void Localized(Button button, string textId)
        {
            button.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).gameObject.AddComponent<LocalizedText>().textId = textId;
        }
    }
}
