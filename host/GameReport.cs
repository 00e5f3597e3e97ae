/*
 * Writes a status report of a running game, one "[Host]" line per fact: the loaded scenes, whether
 * this machine hosts, the planet, world-object counts and terraformation, then the local player,
 * the remote players, an open map and the save file's size. Sections whose manager or object is
 * missing are left out, or replaced by a short line for the local player. The terraform, weather,
 * instance, animal, machine and progress details come from the sibling report classes, called in a
 * fixed order between these lines.
 */
using System.IO;
using Unity.Netcode;
using UnityEngine.SceneManagement;

namespace SpaceCraft.Host
{
    // What the run came to, read from the game's objects (the game itself logs only exceptions once Intro has set its filter).
    public static class GameReport
    {
        public static void Write(TextWriter output, string saveName)
        {
            // Scene names are joined with commas in load order, so two loaded scenes A and B give
            // "scenes: A, B".
            string scenes = "";
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                scenes += (i > 0 ? ", " : "") + SceneManager.GetSceneAt(i).name;
            }
            output.WriteLine($"[Host] scenes: {scenes}");
            NetworkManager network = NetworkManager.Singleton;
            // Only a running host counts; a client, a plain server or no NetworkManager at all
            // reads "not hosting".
            output.WriteLine($"[Host] session: {(network != null && network.IsHost ? "hosting" : "not hosting")}");
            PlanetLoader planetLoader = Managers.GetManager<PlanetLoader>();
            if (planetLoader != null)
            {
                // The planet id is shown only once the loader reports it loaded.
                output.WriteLine($"[Host] planet: {(planetLoader.GetIsLoaded() ? planetLoader.GetPlanetData().id + " loaded" : "not loaded")}");
            }
            if (WorldObjectsHandler.Instance != null)
            {
                output.WriteLine($"[Host] world objects: {WorldObjectsHandler.Instance.GetAllWorldObjects().Count}, constructed: {WorldObjectsHandler.Instance.GetConstructedWorldObjects().Count}");
            }
            WorldUnitsHandler units = Managers.GetManager<WorldUnitsHandler>();
            // Units are read only after the handler has inited them; before that, both the
            // terraformation value and TerraformReport's lines are skipped.
            if (units != null && units.AreUnitsInited())
            {
                // The value keeps at most two decimals, e.g. 1234.5 gives "1234.5 Ti".
                output.WriteLine($"[Host] terraformation: {units.GetUnit(DataConfig.WorldUnitType.Terraformation).GetValue():0.##} Ti");
                TerraformReport.Write(output, units);
            }
            WeatherReport.Write(output);
            InstanceReport.Write(output);
            AnimalReport.Write(output);
            MachinesReport.Write(output);
            // LocalPlayer gives null until the player's backpack and equipment inventories exist,
            // so the inventory reads below always have an inventory to read.
            PlayerMainController player = GameBoot.LocalPlayer();
            if (player != null)
            {
                Inventory backpack = player.GetPlayerBackpack().GetInventory();
                Inventory equipment = player.GetPlayerEquipment().GetInventory();
                output.WriteLine($"[Host] player {player.playerName} at {player.transform.position}, backpack #{backpack.GetId()} ({backpack.GetInsideWorldObjects().Count}/{backpack.GetSize()}), equipment #{equipment.GetId()} ({equipment.GetInsideWorldObjects().Count}/{equipment.GetSize()})");
                PlayerLookable look = player.GetPlayerLookable();
                UnityEngine.Camera camera = player.GetComponentInChildren<UnityEngine.Camera>();
                output.WriteLine($"[Host] view: field of view {camera.fieldOfView:0.#}, mouse sensitivity {look.GetMouseSensitivity():0.###}, gamepad sensitivity {look.GetGamepadSensitivity():0.#}, camera at {camera.transform.localPosition} (shaken when off its place)");
                // PlayerLookable's smoothing flag is read by its field name through
                // Serialized.Get.
                bool smoothing = (bool)Serialized.Get(look, "_cameraSmoothingActivated");
                TerrainPerformanceHandler terrains = Managers.GetManager<TerrainPerformanceHandler>();
                // The hand counts as shown when the Camera/Body child is active itself, whatever
                // the state of its parents.
                output.WriteLine($"[Host] dev toggles: hand {(player.transform.Find("Camera/Body").gameObject.activeSelf ? "shown" : "hidden")}, camera smoothing {(smoothing ? "on" : "off")}, terrain frustum culling {(terrains != null && terrains.frustrumActivated ? "on" : "off")}");
                PlayerGaugesHandler gauges = player.GetPlayerGaugesHandler();
                output.WriteLine($"[Host] gauges: oxygen {gauges.GetPlayerOxygenValue():0.#}, water {gauges.GetPlayerThirstValue():0.#}, health {gauges.GetPlayerHealthValue():0.#}");
            }
            else
            {
                output.WriteLine("[Host] no local player in the world");
            }
            ProgressReport.Write(output);
            WriteRemotePlayers(output);
            UiWindowMap map = UnityEngine.Object.FindFirstObjectByType<UiWindowMap>();
            if (map != null)
            {
                output.WriteLine($"[Host] map open: zoom {map.cameraMap.orthographicSize:0.#} m, camera view: {(map.cameraView.activeSelf ? "yes" : "no")}, centred on ({map.cameraMap.transform.position.x:0}, {map.cameraMap.transform.position.z:0})");
            }
            // A null name falls back to the save the game has open; an empty name, or no open
            // save, writes no save-file line.
            saveName = saveName ?? Managers.GetManager<SavedDataHandler>()?.saveFileName;
            if (!string.IsNullOrEmpty(saveName))
            {
                string path = GameBoot.SaveFilePath(saveName);
                // The file is the .json under the persistent data path; "none" when it does not
                // exist yet, e.g. for a new game not saved so far.
                output.WriteLine($"[Host] save file {path}: {(File.Exists(path) ? new FileInfo(path).Length + " bytes" : "none")}");
            }
        }

        // The other machines' players in the game: where, whether they see the host's player (far ones don't), their map marker.
        private static void WriteRemotePlayers(TextWriter output)
        {
            PlayersManager players = Managers.GetManager<PlayersManager>();
            PlayerMainController local = GameBoot.LocalPlayer();
            // Without the players manager, a local player or the players data manager, nothing is
            // written, not even the players-data count.
            if (players == null || local == null || PlayersDataManager.Instance == null)
            {
                return;
            }
            foreach (PlayerMainController player in players.playersControllers)
            {
                if (player == local)
                {
                    continue;
                }
                // Whether the host's own player is network-visible to that player's client.
                bool seen = local.NetworkObject.IsNetworkVisibleTo(player.OwnerClientId);
                bool marker = false;
                // Inactive texts are searched too, so a marker counts when any label under the
                // players data manager holds exactly that player's name, even while hidden.
                foreach (TMPro.TMP_Text text in PlayersDataManager.Instance.GetComponentsInChildren<TMPro.TMP_Text>(true))
                {
                    marker |= text.text == player.playerName;
                }
                output.WriteLine($"[Host] remote player {player.playerName} (client {player.OwnerClientId}) at {player.transform.position}, sees the host's player: {(seen ? "yes" : "no")}, map marker: {(marker ? "yes" : "no")}");
            }
            output.WriteLine($"[Host] players data: {PlayersDataManager.Instance.GetPlayerDataCount()}");
        }
    }
}
