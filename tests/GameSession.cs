using System;
using System.Collections.Generic;
using System.IO;
using SpaceCraft.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace SpaceCraft.Tests
{
    // A game started as the host starts it (GameBoot: same assets and scene builders), in its own temporary data
    // folder, with the save chosen in the menu and (but for StartWithSaveFile) the local player in the world.
    // Collects the exceptions the game logs.
    public sealed class GameSession : IDisposable
    {
        /// <summary>
        /// Messages the game logs as exceptions; other log types are dropped.
        /// </summary>
        private readonly List<string> _exceptions = new List<string>();
        private readonly bool _ownsFolder;
        private bool _closed;

        private GameSession(string dataPath, bool ownsFolder)
        {
            DataPath = dataPath;
            _ownsFolder = ownsFolder;
        }

        public string DataPath { get; }

        public GameBoot Boot { get; private set; }

        // The player's keyboard, mouse and pad, as the host's --input file works them.
        public PlayerDevices Devices { get; private set; }

        public IReadOnlyList<string> Exceptions => _exceptions;

        public PlayerMainController Player => GameBoot.LocalPlayer();

        // Starts the game in a new temporary folder and plays the save (a new game when it has no file yet).
        public static GameSession Start(string saveName = "test")
        {
            // The new session owns its folder, so disposing it deletes the folder.
            GameSession session = new GameSession(NewDataPath(), true);
            session.Play(saveName);
            return session;
        }

        // Starts the game in a new temporary folder that holds <save>.json with the given text, and chooses that save in
        // the menu; returns once chosen, without waiting for the player to join the world.
        public static GameSession StartWithSaveFile(string saveName, string saveFileText)
        {
            GameSession session = new GameSession(NewDataPath(), true);
            Directory.CreateDirectory(session.DataPath);
            // The file is written before the menu opens, so the menu lists the save.
            File.WriteAllText(session.SaveFilePath(saveName), saveFileText);
            session.Choose(saveName);
            return session;
        }

        // Starts the game in a new temporary folder (holding <save>.json with the given text, when given), on the main menu.
        public static GameSession OpenMenu(string saveName = null, string saveFileText = null)
        {
            GameSession session = new GameSession(NewDataPath(), true);
            if (saveName != null)
            {
                Directory.CreateDirectory(session.DataPath);
                File.WriteAllText(session.SaveFilePath(saveName), saveFileText);
            }
            session.Open();
            // One step lets the menu come up before the test acts.
            Engine.Step();
            return session;
        }

        // The save chosen in the menu (a new game, validated as it stands, when it has no file yet); returns once the player joined.
        public void PlayFromMenu(string saveName)
        {
            Boot.ChooseSave(saveName);
            WaitForPlayer();
        }

        // A new session (as a new run of the game) on the data folder of this one, playing the same save.
        public GameSession Restart(string saveName = "test")
        {
            // Engine state is static, so this session closes before the next opens. Both sessions
            // own the folder. Dispose checks that the folder exists, so a second deletion does
            // nothing.
            Close();
            GameSession next = new GameSession(DataPath, _ownsFolder);
            next.Play(saveName);
            return next;
        }

        public string SaveFilePath(string saveName)
        {
            return Path.Combine(DataPath, saveName + ".json");
        }

        // A key or button of the game's input actions pressed for a frame, then let go.
        public void Tap(string actionName)
        {
            Assert.True(Devices.Tap(actionName), "no action " + actionName);
        }

        public void RunFor(float seconds)
        {
            Engine.RunFor(seconds);
        }

        public bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            return Engine.RunUntil(condition, maxSeconds);
        }

        public void Dispose()
        {
            // The game shuts down before its folder is deleted.
            Close();
            if (_ownsFolder && Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }

        private static string NewDataPath()
        {
            // A fresh folder per session under the temp path.
            return Path.Combine(Path.GetTempPath(), "SpaceCraftTests", Guid.NewGuid().ToString("N"));
        }

        private void Open()
        {
            // Clears whatever static state the previous session left.
            Engine.Reset();
            Engine.LogOutput = null;
            Engine.LogMessage += OnLog;
            Boot = GameBoot.Start(DataPath);
            // Built from the booted assets, so it must follow GameBoot.Start.
            Devices = new PlayerDevices(Boot.Assets.Controls);
        }

        private void Choose(string saveName)
        {
            Open();
            // The menu gets a frame before the save is chosen.
            Engine.Step();
            Boot.ChooseSave(saveName);
        }

        private void Play(string saveName)
        {
            Choose(saveName);
            WaitForPlayer();
        }

        private void WaitForPlayer()
        {
            // Fails with every exception gathered so far, to show why the player never joined.
            if (!Boot.RunUntilPlayerJoined(60f))
            {
                throw new InvalidOperationException("The local player did not join the world: " + string.Join("\n", _exceptions));
            }
        }

        // Unplugs the session's pad and leaves controller mode off, quits as the game does (Application.quitting) and leaves
        // nothing running.
        private void Close()
        {
            // Restart and Dispose both call Close; the flag makes the second call do nothing.
            if (_closed)
            {
                return;
            }
            _closed = true;
            // Exceptions logged while quitting are not collected.
            Engine.LogMessage -= OnLog;
            Devices?.Gamepad(false);
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetIsUsingController(false);
            }
            Application.Quit();
            Engine.Shutdown();
            Engine.Reset();
        }

        private void OnLog(LogType type, string message)
        {
            if (type == LogType.Exception)
            {
                _exceptions.Add(message);
            }
        }
    }
}
