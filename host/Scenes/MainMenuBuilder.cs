using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The main menu's pages and their buttons, as the Intro scene wires them to Intro: the base page (play, options,
    // multiplayer, quit, the newsletter, the DLC planet shown until owned), the social corner's links, the saves list (a new game),
    // the options page and the multiplayer page (join by address; a failed join's reason shows back on the base page),
    // each with its back button; with a pad, each page's first selection and its back (SelectOnEnable).
    public static class MainMenuBuilder
    {
        public static void Build(Intro intro, GameAssets assets)
        {
            Button play = Ui.Button("Play", intro.baseContainer, intro.ShowSaveFilesList);
            Localized(play, "Menu_Play");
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

            BuildNewsletter(intro.baseContainer);

            Ui.Button("NewGame", intro.saveFilesContainer, () => intro.saveFileSelector.NewSaveFile(NewSaveName()), "New game");
            Localized(Ui.Button("Back", intro.saveFilesContainer, intro.ShowMainMenu), "Menu_Back");
            OptionsBuilder.Build(intro.optionsMenu);
            Localized(Ui.Button("Back", intro.optionsMenu, intro.ShowMainMenu), "Menu_Back");
            Localized(Ui.Button("Back", intro.multiplayerMenu, intro.ShowMainMenu), "Menu_Back");
            MultiplayerJoinByAddress join = intro.multiplayerMenu.AddComponent<MultiplayerJoinByAddress>();
            join.addressInput = Ui.Node("JoinAddress", intro.multiplayerMenu).AddComponent<TMPro.TMP_InputField>();
            join.saveFilesSelector = intro.saveFileSelector;
            Ui.Button("Join", intro.multiplayerMenu, join.OnClickJoin, "Join");
            Serialized.Set(Ui.Text("ConnectionError", intro.baseContainer).gameObject.AddComponent<ConnectionErrorDisplayer>(), "_text", intro.baseContainer.transform.Find("ConnectionError").GetComponent<TMPro.TMP_Text>());

            SelectOnEnable(intro.baseContainer, play, null);
            SelectOnEnable(intro.saveFilesContainer, null, intro.ShowMainMenu);
            SelectOnEnable(intro.optionsMenu, null, intro.ShowMainMenu);
            SelectOnEnable(intro.multiplayerMenu, join.addressInput, intro.ShowMainMenu);
        }

        // With a pad, the page selects the given selectable (or its first) when shown, and the pad's back does what the
        // page's Back button does.
        private static void SelectOnEnable(GameObject page, Selectable toSelect, UnityEngine.Events.UnityAction back)
        {
            SelectOnEnable select = page.AddComponent<SelectOnEnable>();
            Serialized.Set(select, "_toSelectOnEnable", toSelect);
            Serialized.Set(select, "_selectFirstSelectable", toSelect == null);
            UnityEngine.Events.UnityEvent backEvent = new UnityEngine.Events.UnityEvent();
            if (back != null)
            {
                PersistentCalls.Add(backEvent, back);
            }
            Serialized.Set(select, "_backEvent", backEvent);
        }

        // The newsletter's form (a mail field and a submit button), and the thanks shown once it is sent.
        private static void BuildNewsletter(GameObject parent)
        {
            GameObject newsletter = Ui.Node("Newsletter", parent);
            NewsletterModule module = newsletter.AddComponent<NewsletterModule>();
            module.toHideAfterSubmit = Ui.Node("NewsletterForm", newsletter);
            module.emailInput = Ui.Node("NewsletterMail", module.toHideAfterSubmit).AddComponent<TMPro.TMP_InputField>();
            Ui.Button("Submit", module.toHideAfterSubmit, module.OnSubmitNewsletter, "Subscribe");
            module.toShowAfterSubmit = Ui.Text("NewsletterThanks", newsletter, "Thank you for subscribing!").gameObject;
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
