using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // Unity's part of starting the game: the persistent data folder, the assets, the scene builders, the start-up
    // initializers and the first scene ("Intro"); then the menu's choice of a save. Used by Program and by the tests.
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

        // What choosing a save in the main menu does; a name without a save file is a new game first.
        public void ChooseSave(string saveName)
        {
            if (!File.Exists(SaveFilePath(saveName)))
            {
                NewGame(saveName);
            }
            Object.FindFirstObjectByType<SaveFilesSelector>().SelectedSaveFile(saveName);
        }

        // The menu's new game: the Standard settings on the planet, written as a new save file (JSONExport makes
        // its starting pod at the chosen spawn location, which needs the groups loaded).
        public void NewGame(string saveName)
        {
            Managers.GetManager<StaticDataHandler>().LoadStaticData();
            JsonableGameState settings = Object.Instantiate(Assets.StandardSettings);
            settings.planetId = Assets.Planet.id;
            settings.gameStartLocation = Assets.Planet.spawnPositions[0].id;
            JSONExport.CreateNewSaveFile(saveName, settings, Assets.Planet);
        }

        // Runs frames until the local player has joined the world (placed, with its backpack and equipment).
        public bool RunUntilPlayerJoined(float maxSeconds)
        {
            return Engine.RunUntil(() => LocalPlayer() != null, maxSeconds);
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
