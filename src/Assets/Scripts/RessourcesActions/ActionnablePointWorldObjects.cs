/*
 * Places pointer markers above a list of target GameObjects while this object is hovered, and
 * destroys them when the hover ends. Each pointer lands on the ground found by a downward raycast,
 * or floats above the target when no ground is hit. Targets added during a hover get their pointer
 * at once, and SetPointerGameObject must supply the prefab before any pointer is shown.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Add pointers objects on gameobject given
    /// The pointers are projected on the ground
    /// </summary>
    public class ActionnablePointWorldObjects : Actionnable
    {
        private List<GameObject> _gameObjectsToPointAt = new();
        GameObject _pointerObject;
        private List<GameObject> _activePointers = new();

        public int _ignoredLayerMasks;

        private void Start()
        {
            // Inverts the mask so the raycast hits every layer except those named by
            // GameConfig.commonIgnoredAndWater; any inspector value of this field is replaced
            // here.
            _ignoredLayerMasks = ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater);
        }

        public void Add(GameObject go)
        {
            _gameObjectsToPointAt.Add(go);

            if (_hovering)
            {
                ShowPointerOnWorldObject(go);
            }
        }

        public void Clear()
        {
            if (_hovering)
            {
                DestroyPointersOnWorldObjects();
            }

            _gameObjectsToPointAt.Clear();
        }

        public override void OnHover()
        {
            ShowPointerOnWorldObjects();
            _hovering = true;
        }

        public override void OnHoverOut()
        {
            DestroyPointersOnWorldObjects();
            _hovering = false;
        }

        public void SetPointerGameObject(GameObject pointer)
        {
            _pointerObject = pointer;
        }

        private void ShowPointerOnWorldObjects()
        {
            foreach (GameObject go in _gameObjectsToPointAt)
            {
                ShowPointerOnWorldObject(go);
            }
        }

        private void ShowPointerOnWorldObject(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            Vector3 pos = go.transform.position;

            // The ray starts 25 units above the target and reaches 100 units down: for a target at
            // height 10 it covers heights 35 to -65, so ground slightly above or below the target
            // is found.
            Ray ray = new(pos + new Vector3(0, 25f, 0), Vector3.up * -1);

            if (Physics.Raycast(ray, out RaycastHit hit, 100f, _ignoredLayerMasks))
            {
                GameObject pointerClone = Instantiate(_pointerObject, hit.point, quaternion.identity);
                _activePointers.Add(pointerClone);
            }
            else
            {
                // No ground hit: the pointer sits 5 units above the target itself.
                GameObject pointerClone = Instantiate(_pointerObject, pos + new Vector3(0, 5f, 0), quaternion.identity);
                _activePointers.Add(pointerClone);
            }
        }

        public void DestroyPointersOnWorldObjects()
        {
            foreach (GameObject go in _activePointers)
            {
                Destroy(go);
            }
            // Emptying the list after destroying keeps destroyed clones out of the next hover.
            _activePointers.Clear();
        }
    }
}
