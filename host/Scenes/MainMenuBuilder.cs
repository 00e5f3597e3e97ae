using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The main menu's pages and their buttons, as the Intro scene wires them to Intro: the base page (play, options,
    // multiplayer, quit, the DLC planet shown until owned), the social corner's links, the saves list (a new game),
    // the options page and the multiplayer page, each with its back button.
    public static class MainMenuBuilder
    {
        public static void Build(Intro intro, GameAssets assets)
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
            GameObject dlcPlanet = Ui.Text("DlcPlanet", intro.baseContainer, assets.DlcPlanet.id + ": a DLC planet").gameObject;
            Serialized.Set(dlcPlanet.AddComponent<HideIfOwnPlanet>(), "_planets", assets.PlanetList);
            Serialized.Set(dlcPlanet.GetComponent<HideIfOwnPlanet>(), "_planet", assets.DlcPlanet);

            Ui.Button("NewGame", intro.saveFilesContainer, () => intro.saveFileSelector.NewSaveFile(NewSaveName()), "New game");
            Localized(Ui.Button("Back", intro.saveFilesContainer, intro.ShowMainMenu), "Menu_Back");
            OptionsBuilder.Build(intro.optionsMenu);
            Localized(Ui.Button("Back", intro.optionsMenu, intro.ShowMainMenu), "Menu_Back");
            Localized(Ui.Button("Back", intro.multiplayerMenu, intro.ShowMainMenu), "Menu_Back");
        }

        // The first free "Survival-N" (the name the saves list gives a new game).
        private static string NewSaveName()
        {
            int number = 1;
            while (System.IO.File.Exists(GameBoot.SaveFilePath("Survival-" + number)))
            {
                number++;
            }
            return "Survival-" + number;
        }

        // The button's label shows the translation of the key.
        private static void Localized(Button button, string textId)
        {
            button.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).gameObject.AddComponent<LocalizedText>().textId = textId;
        }
    }
}
