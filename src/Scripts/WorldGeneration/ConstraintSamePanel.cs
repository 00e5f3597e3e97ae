/*
 * Lets a ghost take the place of an existing Panel of a chosen type. Each LateUpdate casts 15
 * units along the player's aim and copies the position and rotation of the nearest matching Panel.
 * It then shows that panel locally as WallNull, after cancelling the preview from the previous
 * frame. The constraint is respected only when a panel was taken, and an optional object is shown
 * or hidden to match. Getters expose the chosen panel and the configured types.
 */
using UnityEngine;
using static SpaceCraft.DataConfig;
using static SpaceCraft.ConstructibleGhost;

namespace SpaceCraft
{
    public class ConstraintSamePanel : BuildConstraint
    {
        public BuildPanelType panelType;
        public BuildPanelSubType panelSubType;
        public GameObject activateOnConstraintRespected;
        int distanceHitLimit = 15;
        PlayerAimController playerAimController;
        Panel aimedAtPanel;
        Panel previousAimedAtPanel;
        // Memory
        private static RaycastHit[] _castBuffer = new RaycastHit[1024];

        private void Start()
        {
            base.Start();
        }
        void LateUpdate()
        {
            // Guards the frames before base.Start's deferred Destroy removes this component from a
            // non-ghost.
            if (gameObject.GetComponent<ConstructibleGhost>() == null) { return; }
            if (playerAimController == null)
            {
                playerAimController = gameObject.GetComponent<ConstructibleGhost>().GetPlayerAimController();
            }
            if (playerAimController != null)
            {
                // Cancels last frame's preview before casting, so at most one panel is previewed
                // at a time.
                ResetPreviousAimAtPanel();
                int hitCount = Physics.RaycastNonAlloc(playerAimController.GetAimRay(), _castBuffer, distanceHitLimit);
                float closestDistance = 1e15f;
                bool takePanel = false;
                for (int i = 0; i < hitCount; i++)
                {
                    RaycastHit hit = _castBuffer[i];
                    Panel panel = hit.collider.gameObject.GetComponent<Panel>();
                    if (panel != null && hit.distance < closestDistance)
                    {
                        if (panel.GetPanelType() == panelType)
                        {
                            // aimedAtPanel keeps the last match even on frames with no match;
                            // isConstraintRespected tells whether it is current.
                            aimedAtPanel = panel;
                            takePanel = true;
                            // Hits arrive unordered, so a nearer match found later in the loop
                            // cancels the preview applied to the earlier one.
                            ResetPreviousAimAtPanel();
                            closestDistance = hit.distance;
                            transform.position = hit.collider.gameObject.transform.position;
                            transform.rotation = hit.collider.gameObject.transform.rotation;
                            previousAimedAtPanel = aimedAtPanel;
                            previousAimedAtPanel.ChangePanelLocally(BuildPanelSubType.WallNull);
                        }
                    }
                }
                isConstraintRespected = takePanel;
            }
            // Runs even without an aim controller, using the last respected state.
            if (activateOnConstraintRespected != null)
            {
                activateOnConstraintRespected.SetActive(isConstraintRespected);
            }
        }

        public void ResetPreviousAimAtPanel()
        {
            if (previousAimedAtPanel != null)
            {
                previousAimedAtPanel.CancelLocalPanel();
                previousAimedAtPanel = null;
            }
        }

        public Panel GetAimedAtPanel()
        {
            return aimedAtPanel;
        }
        public BuildPanelSubType GetAssociatedSubPanelType()
        {
            return panelSubType;
        }
        public BuildPanelType GetAssociatedPanelType()
        {
            return panelType;
        }
    }
}
