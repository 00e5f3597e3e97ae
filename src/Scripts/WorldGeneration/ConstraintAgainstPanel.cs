/*
 * Snaps a construction ghost so that one of its own Panel children sits back to back against an
 * existing Panel. Each LateUpdate first casts along the player's aim and takes the nearest hit
 * Panel that has the same type as a ghost panel and faces the opposite way. Failing that, it asks
 * each ghost panel for a contiguous panel within 6 units. Failing both, it holds the last snapped
 * position while the ghost's rotation is unchanged and the aim point stays within 7.5 units of the
 * one recorded. SetGhostPositionAgainstPanels computes the placement and records it for that hold,
 * and the builder displayer's snap icon shows the outcome.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using static SpaceCraft.DataConfig;
using static SpaceCraft.ConstructibleGhost;

namespace SpaceCraft
{
    public class ConstraintAgainstPanel : BuildConstraint
    {
        /// <summary>
        /// Search radius passed to GetContingousPanels during auto placement.
        /// </summary>
        float _distanceToForceContigous = 6f;
        /// <summary>
        /// Used both as the raycast length and as the distance along the aim ray of the point the
        /// hold test compares.
        /// </summary>
        int _distanceHitLimit = 20;
        List<Panel> _childrenPanels;
        // Memory
        private static RaycastHit[] _castBuffer = new RaycastHit[1024];
        PlayerAimController _playerAimController;
        BuilderDisplayer _builderDisplayer;
        bool _snapped;
        /// <summary>
        /// Stores the aim point 20 units along the ray, not a direction.
        /// </summary>
        Vector3 _lastAimDirection;
        Vector3 _lastFoundPosition;
        Quaternion _lastRotation;



        /// <summary>
        /// Ghost panels are collected once, so panels added later are not considered.
        /// </summary>
        void Start()
        {
            isConstraintRespected = true;
            _childrenPanels = new List<Panel>(GetComponentsInChildren<Panel>());
            _builderDisplayer = Managers.GetManager<DisplayersHandler>().GetBuilderDisplayer();
            base.Start();
        }
        void LateUpdate()
        {
            if (_playerAimController == null)
            {
                // Fetched lazily and retried each frame until the ghost provides one.
                _playerAimController = gameObject.GetComponent<ConstructibleGhost>().GetPlayerAimController();
            }
            Vector3 aimedPoint;
            if (_playerAimController != null)
            {

                Ray ray = _playerAimController.GetAimRay();
                // The icon is cleared every frame and set again only by a snap or a hold.
                _builderDisplayer.SetSnapsIconStatus(false);

                // Try to raycast so the ghost get placed if near a panel
                int hitCount = Physics.RaycastNonAlloc(ray, _castBuffer, _distanceHitLimit);
                // The hits in _castBuffer, a static buffer shared by every instance and capped at
                // 1024, are not sorted, so the nearest valid hit is tracked by hand.
                float closest = float.MaxValue;
                Panel foundPanelAimed = null;
                Panel foundPanelGhostMainPanel = null;
                for (int i = 0; i < hitCount; i++)
                {
                    RaycastHit hit = _castBuffer[i];
                    if (hit.distance < closest && hit.collider.gameObject.TryGetComponent<Panel>(out var panel))
                    {
                        foreach (var panelOnGhost in _childrenPanels)
                        {
                            if (panel.GetPanelType() == panelOnGhost.GetPanelType())
                            {
                                // Walls compare right axes and other types compare up axes. A dot
                                // product below -0.9 means the two panels face opposite ways
                                // within about 26 degrees: right (1,0,0) against (-1,0,0) gives -1
                                // and passes, while two panels facing the same way give 1 and
                                // fail.
                                float match = panelOnGhost.GetPanelType() == BuildPanelType.Wall ? math.dot(panel.transform.right, panelOnGhost.transform.right) : math.dot(panel.transform.up, panelOnGhost.transform.up);
                                if (match < -0.9f)
                                {
                                    // The ghost's own panel goes into foundPanelAimed and the hit
                                    // world panel into foundPanelGhostMainPanel, and they are
                                    // passed in that order as (panelOfGhost, contigousPanel).
                                    foundPanelAimed = panelOnGhost;
                                    foundPanelGhostMainPanel = panel;
                                    closest = hit.distance;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (foundPanelAimed != null)
                {
                    SetGhostPositionAgainstPanels(foundPanelAimed, foundPanelGhostMainPanel);
                    return;
                }
            }

            // Try ghost auto placement if not a panel aimed
            foreach (var panel in _childrenPanels)
            {
                // A null result skips that ghost panel. The first ghost panel with an
                // opposite-facing neighbour wins.
                Panel otherPanel = panel.GetContingousPanels(_distanceToForceContigous, false);
                if (otherPanel != null)
                {
                    float match = panel.GetPanelType() == BuildPanelType.Wall ? math.dot(otherPanel.transform.right, panel.transform.right) : math.dot(otherPanel.transform.up, panel.transform.up);
                    if (match < -0.9f)
                    {
                        SetGhostPositionAgainstPanels(panel, otherPanel);
                        return;
                    }
                }
            }

            // Cancel snapping if both position and direction are near
            if (_playerAimController == null)
            {
                // Without an aim controller there is no aim point, so the hold logic is skipped.
                return;
            }
            aimedPoint = _playerAimController.GetAimRay().GetPoint(_distanceHitLimit);
            bool gridDetectAlmostNeaded = gameObject.transform.rotation == _lastRotation;
            if (gridDetectAlmostNeaded && isConstraintRespected && _snapped && math.distance(_lastAimDirection, aimedPoint) < 7.5f)
            {
                _builderDisplayer.SetSnapsIconStatus(true);
                gameObject.transform.position = _lastFoundPosition;
                return;
            }

            // When the hold test fails, the current aim point becomes the new reference and the
            // snap is dropped.
            _lastAimDirection = aimedPoint;

            _snapped = false;
        }
        /// <summary>
        /// Moves the ghost so that its panel's bounds center lands on the other panel's center,
        /// plus a 1-unit offset along the ghost panel's up axis (floor target) or right axis. For
        /// example, with the ghost at (0,0,0), its panel centered at (2,0,0), the wall target at
        /// (10,0,0) and right = (1,0,0), the result is 10 - 2 + 1 = (9,0,0).
        /// </summary>
        void SetGhostPositionAgainstPanels(Panel panelOfGhost, Panel contigousPanel)
        {
            Vector3 positionContigousPanel = Panel.GetBoundsOfPanel(contigousPanel.gameObject).center;
            Vector3 positionPanelGhost = Panel.GetBoundsOfPanel(panelOfGhost.gameObject).center;


            Vector3 ghostSize = (contigousPanel.GetPanelType() == BuildPanelType.Floor ? panelOfGhost.gameObject.transform.up : panelOfGhost.gameObject.transform.right) * 1f;
            Vector3 ghostToPanelGhostPanelPosition = positionPanelGhost - gameObject.transform.position;

            Vector3 mathFoundPosition = positionContigousPanel - ghostToPanelGhostPanelPosition + ghostSize;

            // Fix down building stuck in floor
            if (contigousPanel.GetPanelType() == BuildPanelType.Floor)
            {
                // For floors, the vertical part of the ghost-to-panel offset is mirrored and the
                // 1-unit offset is dropped. If the mirrored y is -3.5 (within float epsilon), y
                // gains -3.5 × 3 - 1.5 = -12.
                ghostToPanelGhostPanelPosition.y = -ghostToPanelGhostPanelPosition.y;
                mathFoundPosition = positionContigousPanel - ghostToPanelGhostPanelPosition;
                if (math.abs(ghostToPanelGhostPanelPosition.y + 3.5f) < math.EPSILON)
                {
                    mathFoundPosition += new Vector3(0, ghostToPanelGhostPanelPosition.y * 3f - 1.5f, 0);
                }
            }


            // Stabilize position to avoid "shaking"
            Vector3 parentPosition = contigousPanel.transform.root.position;
            // Each axis that lands within 0.1 of the target's root position is pulled onto it; for
            // example, a root x of 5.0 and a computed 5.07 give 5.0.
            float edgeDiff = 0.1f;
            if (math.abs(parentPosition.x - mathFoundPosition.x) < edgeDiff)
            { mathFoundPosition.x = parentPosition.x; }
            if (math.abs(parentPosition.y - mathFoundPosition.y) < edgeDiff)
            { mathFoundPosition.y = parentPosition.y; }
            if (math.abs(parentPosition.z - mathFoundPosition.z) < edgeDiff)
            { mathFoundPosition.z = parentPosition.z; }

            gameObject.transform.position = mathFoundPosition;

            // Only a snap made while the constraint is respected is remembered for LateUpdate's
            // hold branch.
            if (isConstraintRespected)
            {
                _builderDisplayer.SetSnapsIconStatus(true);
                _snapped = true;
                _lastFoundPosition = mathFoundPosition;
                _lastRotation = gameObject.transform.rotation;
            }
        }

        /// <summary>
        /// Clears the shared snap icon so it doesn't stay lit after the ghost is gone.
        /// </summary>
        private void OnDestroy()
        {
            _builderDisplayer.SetSnapsIconStatus(false);
        }
    }
}
