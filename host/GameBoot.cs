using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // Unity's part of starting the game: the persistent data folder, the assets, the scene builders, the start-up
    // initializers and the first scene ("Intro"); then the player's choice of a save in the menu. Used by Program and by the tests.
    public class GameBoot
    {
        private GameBoot(GameAssets assets)
        {
            Assets = assets;
        }

        public GameAssets Assets { get; }

        // Registers everything and loads the main menu; its objects are awake when this returns.
        public static GameBoot Start(string persistentDataPath)
        {
            Directory.CreateDirectory(persistentDataPath);
            Engine.PersistentDataPath = persistentDataPath;

            GameAssets assets = GameAssets.Create();
            Scenes.Register(IntroSceneBuilder.SceneName, new IntroSceneBuilder(assets).Build);
            Scenes.Register(GameSceneBuilder.SceneName, new GameSceneBuilder(assets).Build);
            Scenes.Register(PlanetSceneBuilder.SceneName, new PlanetSceneBuilder(assets).Build);
            Scenes.Register(WorldInstanceSceneBuilder.SceneName, new WorldInstanceSceneBuilder(assets).Build);

            System.Reflection.Assembly game = typeof(Intro).Assembly;
            Engine.RunRuntimeInitializers(game, RuntimeInitializeLoadType.SubsystemRegistration);
            Engine.RunRuntimeInitializers(game, RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.LoadScene(IntroSceneBuilder.SceneName);
            Scenes.ProcessPending();
            Engine.RunRuntimeInitializers(game, RuntimeInitializeLoadType.AfterSceneLoad);
            return new GameBoot(assets);
        }

        public static string SaveFilePath(string saveName)
        {
            return Path.Combine(Engine.PersistentDataPath, saveName + ".json");
        }

        // What the player does in the main menu: an existing save is played; a name without a save file is a new game,
        // whose settings window opens and is validated as it stands (the Standard preset on the planet).
        public void ChooseSave(string saveName)
        {
            SaveFilesSelector selector = Object.FindFirstObjectByType<SaveFilesSelector>();
            if (File.Exists(SaveFilePath(saveName)))
            {
                selector.SelectedSaveFile(saveName);
                return;
            }
            selector.NewSaveFile(saveName);
            Engine.Step();
            Pointer.Click(selector.gameSettingsUi.buttonValidate);
        }

        // Runs frames until the local player has joined the world (placed, with its backpack and equipment) and is free to
        // move (the game holds it for a moment after loading) with the controls (the landing video of a new save takes them).
        public bool RunUntilPlayerJoined(float maxSeconds)
        {
            return Engine.RunUntil(() => LocalPlayer() != null && LocalPlayer().GetPlayerCanAct().GetCanMoveAfterStart()
                && Assets.Controls.Find("Move").enabled, maxSeconds);
        }

        public static PlayerMainController LocalPlayer()
        {
            PlayersManager players = Managers.GetManager<PlayersManager>();
            PlayerMainController player = players != null ? players.GetActivePlayerController() : null;
            if (player == null || player.GetPlayerBackpack().GetInventory() == null || player.GetPlayerEquipment().GetInventory() == null)
            {
                return null;
            }
            return player;
        }
    }
}
