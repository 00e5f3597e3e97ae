/*
 * Registers a scene-placed object with the saved world. Start waits for the settings and
 * world-units managers, then lets the world randomizer replace the object unless SetDoNotRandomize
 * was called. After that it polls every 0.1 seconds until WorldObjectsHandler has loaded data. The
 * poll then destroys this GameObject when the saved record is unplaced or bound elsewhere, binds
 * an existing record to it, or creates the record through WorldObjectAssociated and applies random
 * appearance or an activity check.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldUniqueId))]
    [RequireComponent(typeof(WorldObjectAssociated))]
    public class WorldObjectFromScene : MonoBehaviour
    {
        [SerializeField] private GroupData groupData;
        [Range(0, 100)] public float chanceToAppear = 100; // 100% by default
        public bool randomAppearance;
        /// <summary>
        /// Static caches shared by all instances and filled by the first Start that reaches them.
        /// </summary>
        private static WorldRandomizer worldRandomizer;
        private static GameSettingsHandler gameSettingsHandler;
        /// <summary>
        /// Takes effect only if SetDoNotRandomize is called before Start finishes waiting for the
        /// managers.
        /// </summary>
        private bool doNotRandomize;
        /// <summary>
        /// Read from WorldUniqueId and used as the WorldObject id for every lookup.
        /// </summary>
        private int worldUniqueId;

        private IEnumerator Start()
        {
            worldUniqueId = GetComponent<WorldUniqueId>().GetWorldUniqueId();
            while (Managers.GetManager<GameSettingsHandler>() == null ||
                   Managers.GetManager<WorldUnitsHandler>() == null ||
                   Managers.GetManager<WorldUnitsHandler>().AreUnitsInited() == false)
            {
                yield return null;
            }

            if (gameSettingsHandler == null)
            {
                gameSettingsHandler = Managers.GetManager<GameSettingsHandler>();
            }

            if (worldRandomizer == null)
            {
                worldRandomizer = Managers.GetManager<WorldRandomizer>();
            }
            if (!doNotRandomize)
            {
                if (gameSettingsHandler.GetCurrentGameSettings().GetRandomizeMineables() && worldRandomizer != null)
                {
                    // If ReplaceWorldObjectFromScene return true, it means that the world object has already been
                    // managed by the worldRandomizer or it has been destroyed, so we don't have to go further
                    if (worldRandomizer.ReplaceWorldObjectFromScene(this))
                    {
                        yield break;
                    }
                }
            }
            StartCoroutine(CheckIfWorldObjectsInited(0.1f));
        }

        private IEnumerator CheckIfWorldObjectsInited(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                // On attend que les WorldObject soient init
                if (WorldObjectsHandler.Instance != null && WorldObjectsHandler.Instance.GetHasLoadedData())
                {
                    WorldObject worldObjectFromScene = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldUniqueId);

                    // A persisted record with no world position means the scene copy must not
                    // exist, so it is removed.
                    if (worldObjectFromScene != null && !worldObjectFromScene.GetDontSaveMe() && !worldObjectFromScene.GetIsPlaced())
                    {
                        Destroy(gameObject);
                        break;
                    }
                    if (worldObjectFromScene != null)
                    {
                        // The record is free or already on this object: bind it and stop without
                        // running the appearance logic.
                        if (worldObjectFromScene.GetGameObject() == null || worldObjectFromScene.GetGameObject() == gameObject)
                        {
                            worldObjectFromScene.SetGameObject(gameObject);
                            break;
                        }
                    }


                    // Reached when there is no record yet or the record is bound to another
                    // GameObject; GetWorldObject creates the first case and links the second.
                    WorldObjectAssociated worldObjectAssociated = GetComponent<WorldObjectAssociated>();

                    WorldObject worldObject = worldObjectAssociated.GetWorldObject();
                    if (worldObject.GetGameObject() != gameObject) // Dans le cas où le WorldObject auquel on a abouti ne représente pas Ce GameObject, on le détruit.
                    {
                        Destroy(gameObject);
                        break;
                    }

                    if (randomAppearance)
                    {
                        // Passes -1 as the inventory id when no InventoryFromScene is present.
                        WorldObjectsHandler.Instance.GenerateRandomAppearanceObject(chanceToAppear,
                            GroupsHandler.GetGroupViaId(GetGroupData().id), worldUniqueId,
                            GetComponent<InventoryFromScene>() != null ? GetComponent<InventoryFromScene>().GetInventoryGeneratedId() : -1,
                            gameObject.transform.position, gameObject.transform.rotation);
                    }
                    else
                    {
                        WorldObjectsHandler.Instance.IsWorldObjectFromSceneActive(worldObject);
                    }

                    break;
                }

                yield return wait;
            }
        }

        public GroupData GetGroupData()
        {
            return groupData;
        }

        public void SetGroupData(GroupData groupData)
        {
            this.groupData = groupData;
        }

        public int GetUniqueId()
        {
            return worldUniqueId;
        }

        public void SetDoNotRandomize()
        {
            this.doNotRandomize = true;
        }
    }
}
