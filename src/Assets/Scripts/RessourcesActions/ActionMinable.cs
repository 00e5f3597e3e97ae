/*
 * Mines the object over time. OnAction starts the multitool, the shared mining state and the
 * harvest animation, shrinks the object every 0.2 seconds through Reduce, and schedules
 * FinishMining after the multitool's mine time. FinishMining stops everything and moves the
 * WorldObject into the backpack, or destroys the GameObject when there is none. Moving the cursor
 * away cancels the coroutine and the pending call and records the stop time; timing values, the
 * first-tick flag and cached player references are static and shared by every minable object.
 */
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Mine : Add a progressive reduction scale, like opening a minecraft chest
    /// When done : Add an object to the player's inventory
    /// Needs a WorldObjectAssociated on the same GameObject
    /// </summary>
    [RequireComponent(typeof(WorldObjectAssociated))]
    public class ActionMinable : Actionnable
    {
        /// <summary>
        /// Per instance, unlike the rest; StopMining acts only while it is true, so OnDestroy after
        /// a finished or cancelled mine does not stop the tool again.
        /// </summary>
        bool _mining = false;

        /// <summary>
        /// Each shrink tick multiplies every scale axis by 0.94; after five ticks the object is at
        /// about 0.73 of its size.
        /// </summary>
        static float reduceRatio = 0.94f;
        static float reduceTime = 0.2f;

        static float timeMineStarted;
        static float timeMineStoped;

        static bool firstReduceDelay = false;

        static PlayerMainController playerSource;
        static PlayerAnimations playerAnimations;
        static ItemWorldDislpayer itemWorldDisplayer;

        // Mettre dans l'awake / start pour plus de perf, mais problèmes lors de la première partie commencée, l'erreur indique que PlayerMainController est null
        private void InitIfNeeded()
        {
            if (playerSource == null)
            {
                playerSource = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                playerAnimations = playerSource.GetAnimations();

                itemWorldDisplayer = Managers.GetManager<DisplayersHandler>().GetItemWorldDisplayer();
            }
        }

        public override void OnAction()
        {
            if (GetComponent<WorldObjectAssociated>() == null)
            {
                return;
            }

            InitIfNeeded();

            if (playerSource.GetPlayerBackpack().GetInventory().IsFull() == true)
            {
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_InventoryFull", 1f);
                return;
            }

            // Sets a 50-second gap between start and stop, so FinishMining's check passes as long
            // as the mine time is under 50 seconds.
            timeMineStarted = Time.time;
            timeMineStoped = Time.time - 50f;

            playerSource.GetMultitool().GetMultiToolMine().StartMining(gameObject, false);
            playerSource.GetPlayerShareState().StartMining(gameObject);
            // Shrinking and the finish timer run side by side; the coroutine repeats until
            // FinishMining or OnHoverOut stops all coroutines.
            StartCoroutine(Reduce(reduceTime));

            float playerMineTime = playerSource.GetMultitool().GetMultiToolMine().GetMineTime();
            Invoke("FinishMining", playerMineTime);

            playerAnimations.AnimateRecolt(true);

            _mining = true;
        }

        private System.Collections.IEnumerator Reduce(float timeRepeat)
        {
            WaitForSeconds wait = new(timeRepeat);
            while (true)
            {
                // The flag starts false, so the first pass skips the shrink and shrinking begins
                // one interval later. The flag is reset only in FinishMining, so a run cut short
                // by hover-out leaves it true and the next run shrinks at once.
                if (firstReduceDelay)
                {
                    Vector3 ls = gameObject.transform.localScale;
                    gameObject.transform.Rotate(0, UnityEngine.Random.Range(90, 180), 0);
                    gameObject.transform.localScale = new Vector3(ls.x * reduceRatio, ls.y * reduceRatio, ls.z * reduceRatio);

                    if (gameObject.GetComponent<SphereCollider>() != null)
                    {
                        // The collider radius grows by 0.06 on each tick while the mesh shrinks.
                        gameObject.GetComponent<SphereCollider>().radius += 1f - reduceRatio;
                    }

                    if (gameObject.GetComponent<CapsuleCollider>() != null)
                    {
                        gameObject.GetComponent<CapsuleCollider>().radius += 1f - reduceRatio;
                    }
                }

                firstReduceDelay = true;
                yield return wait;
            }
        }

        private void StopMining()
        {
            if (_mining)
            {
                playerSource.GetMultitool().GetMultiToolMine().StopMining(true);
                playerSource.GetPlayerShareState().StopMining();
                itemWorldDisplayer.Hide();
                playerAnimations.AnimateRecolt(false);

                playerSource.GetMultitool().SetState(DataConfig.MultiToolState.Null);
                playerSource.GetMultitool().SetState(DataConfig.MultiToolState.Build);
            }

            _mining = false;
        }

        private void FinishMining()
        {
            StopAllCoroutines();

            // OnHoverOut sets timeMineStoped to the current time, which makes this difference zero
            // or negative until the next OnAction, so an interrupted mine never adds the object.
            if (timeMineStarted - timeMineStoped > playerSource.GetMultitool().GetMultiToolMine().GetMineTime())
            {
                firstReduceDelay = false;

                StopMining();

                if (GetComponent<WorldObjectAssociated>() != null && GetComponent<WorldObjectAssociated>().GetWorldObject() != null)
                {
                    InventoriesHandler.Instance.AddWorldObjectToInventory(
                        GetComponent<WorldObjectAssociated>().GetWorldObject(),
                        playerSource.GetPlayerBackpack().GetInventory(),
                        false);
                }
                else
                {
                    // Without a WorldObject there is nothing to add to the inventory, so only the
                    // GameObject is removed.
                    Destroy(gameObject);
                }
            }
        }

        public override void OnHover()
        {
            WorldObjectAssociated woAsso = GetComponent<WorldObjectAssociated>();
            if (woAsso == null)
            {
                return;
            }

            InitIfNeeded();

            string name = Readable.GetGroupName(woAsso.GetWorldObject().GetGroup());
            itemWorldDisplayer.ShowTo(name, gameObject.transform.position, playerSource.gameObject);

            GamepadConfig.Instance.SetGamepadHintButtonVisible("Mine", true);

            base.OnHover();
        }

        public override void OnHoverOut()
        {
            timeMineStoped = Time.time;
            StopAllCoroutines();
            // Cancels the scheduled call by the same name used by Invoke in OnAction.
            CancelInvoke("FinishMining");
            OnDestroy();

            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            if (_hovering)
            {
                itemWorldDisplayer.Hide();
                if (GamepadConfig.Instance != null)
                {
                    GamepadConfig.Instance.SetGamepadHintButtonVisible("Mine", false);
                }
            }
            StopMining();
        }
    }
}
