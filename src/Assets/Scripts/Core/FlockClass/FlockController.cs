/*
 * Maintains a flock of child objects inside a box and switches their movement and visibility based
 * on the local player's distance. StartImpl creates a container and, once the local player has
 * started, fills it with children chosen from defaultAddFlockChild or from the inventory groups
 * registered for typeOfFlockToAdd. The container is detached from this object, so destroying,
 * enabling and disabling it are mirrored here by hand. On each update UpdateComponent recomputes
 * the move flag, the frames-to-skip count and the children's active state. Children read these
 * through the getters and link back via SetFlockController.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class FlockController : GlobalCoroutineUpdater<FlockController, WorldObjectsHandler>
    {
        /// <summary>
        /// The bool only carries a tooltip explaining the gizmo boxes; nothing in this class reads
        /// its value.
        /// </summary>
        [Tooltip(
            "Create a box containing creatures :  \n " +
            "\nBlue box : represents the real box where the creatures will spawn and will be contained in " +
            "\n\nRed box : represents the distance where the creatures will be disabled " +
            "\n\n"
        )]
        public bool hoverForInformations;

        /// <summary>
        /// This holds the spawned children. It sits in world space rather than under this object,
        /// and is created lazily by CreateContainer.
        /// </summary>
        private GameObject _flockContainer;
        [Tooltip("Speed multiplier for children")]
        public float speedMultiplier = 1;
        [Tooltip("Rotation speed multiplier for children")]
        public float rotationSpeedMultiplier = 1;
        [Tooltip("Distance after which the children won't move. (Red Box)")]
        public float distanceToDisableDefault = 40;
        [Tooltip("Size of each child")]
        public float sizeOfChildren;
        [Tooltip("Size variation in percentage")]
        public float sizeVariation;
        [Tooltip("Area of the flock")]
        public BoxCollider areaCollider;
        [Tooltip("If checked, flock will spawn according to the player inventories on certain objects (mainly outdoor farms)")]
        public bool addFlockDependingOnPlayerBuilds = false;
        [Tooltip("If player has this type of flock in certains buildings, it will create flockChildren of it. If it doesnt contains flock of this type, it will add defaultAddFlockChild (and nothing if defaultAddFlockChild is empty)")]
        public DataConfig.ItemSubCategory typeOfFlockToAdd;
        [Tooltip("Automaticaly add flock children")]
        public List<GroupData> defaultAddFlockChild = new List<GroupData>();
        /// <summary>
        /// This is the total budget of children for AutoAddFlock. It is split between default
        /// groups, or increased when player builds are used.
        /// </summary>
        public int numberAutoAdd = 0;

        /// <summary>
        /// The field is static, so every controller shares the single local player controller
        /// assigned by the last player-started callback.
        /// </summary>
        static private PlayerMainController _player;
        private bool _shouldUpdateFlock = false;
        /// <summary>
        /// This is the upper bound of _framesToSkip, reached when the player is at or past the
        /// disable distance.
        /// </summary>
        private int _maxFrameToSkip = 4;
        private int _framesToSkip = 0;
        public bool destroyIfGhostFx = false;

        /// <summary>
        /// The list stays null until the first AddToFlock. RemoveFromFlock and
        /// SetStatutsOfFlockChildren keep it in step with the container's children.
        /// </summary>
        private List<FlockChild> flockChildren;

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            // The red cube has an edge length of distanceToDisableDefault. The blue cube covers
            // the full size of the area collider's bounds.
            Gizmos.DrawWireCube(transform.position, new Vector3(distanceToDisableDefault, distanceToDisableDefault, distanceToDisableDefault));

            Gizmos.color = Color.blue;
            Bounds b = areaCollider.bounds;
            Gizmos.DrawWireCube(b.center, new Vector3(b.extents.x * 2, b.extents.y * 2, b.extents.z * 2));
        }

        /// <summary>
        /// Setup stops here for objects that are build previews (and GhostFx objects when
        /// destroyIfGhostFx is set). Removing the component before CreateContainer means no
        /// detached container is left behind.
        /// </summary>
        protected override void StartImpl()
        {
            if (GetComponentInParent<ConstructibleGhost>() != null)
            {
                Destroy(this);
                return;
            }

            if (destroyIfGhostFx && GetComponentInParent<GhostFx>() != null)
            {
                Destroy(this);
                return;
            }

            CreateContainer();

            // AutoAddFlock needs _player, so it is deferred until the local player has started.
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                _player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                if (GetComponent<HideDependingOnTerraStage>() != null)
                {
                    // When a HideDependingOnTerraStage component is present, filling waits one
                    // second. AutoAddFlock then returns early if the object has been deactivated
                    // by then.
                    Invoke(nameof(AutoAddFlock), 1f);
                }
                else
                {
                    AutoAddFlock();
                }
            });
        }

        protected override void StartStaticImpl()
        {
            // This runs once for the shared updater and sets _numUpdatesPerFrame to 10.
            _numUpdatesPerFrame = 10;
        }

        /// <summary>
        /// The method is idempotent. AddToFlock also calls it, so children can be added before
        /// StartImpl has run.
        /// </summary>
        private void CreateContainer()
        {
            if (_flockContainer != null)
            {
                return;
            }

            _flockContainer = new GameObject("FlockContainer");
            _flockContainer.transform.SetParent(gameObject.transform);
            _flockContainer.transform.localPosition = new Vector3(0, 0, 0);
            // Parenting with a zero local position first places the container at this object's
            // world position. Unparenting then leaves it there, so it no longer follows later
            // moves of this object.
            _flockContainer.transform.SetParent(null);

            // The area collider is moved to the ignore-raycast layer so the flock box does not
            // block raycasts.
            areaCollider.gameObject.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
        }

        /// <summary>
        /// Inactive objects get no children. A second call would add another full batch, because
        /// nothing checks for existing children.
        /// </summary>
        private void AutoAddFlock()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            List<GroupItem> groups = InventoriesRegister.GetAllRegisteredGroupsForSubCategory(typeOfFlockToAdd);
            int num = groups.Count;
            if (!addFlockDependingOnPlayerBuilds || (addFlockDependingOnPlayerBuilds && num == 0))
            {
                foreach (GroupData group in defaultAddFlockChild)
                {
                    // Integer division spreads numberAutoAdd evenly: 10 over 3 groups gives 3
                    // each, so 9 in total. An empty list adds nothing and never divides.
                    AddToFlock(group.associatedGameObject, numberAutoAdd / defaultAddFlockChild.Count);
                }
            }
            else if (addFlockDependingOnPlayerBuilds && num > 0)
            {
                // With player builds, extra children are added, capped at half the budget. For
                // example, numberAutoAdd 10 and 3 registered groups gives min(3, 5) = 3, so 13
                // children, each from a random registered group.
                int baseNumAdd = Mathf.Min(num, numberAutoAdd / 2);
                for (int i = 0; i < numberAutoAdd + baseNumAdd; i++)
                {
                    GroupItem group = groups[Random.Range(0, groups.Count)];
                    AddToFlock(group.GetGrowableGroup().GetAssociatedGameObject(), 1);
                }
            }
        }

        /// <summary>
        /// Nothing happens until the player-started callback has set the shared _player.
        /// </summary>
        protected override void UpdateComponent()
        {
            if (gameObject != null && _player != null)
            {
                // We dynamically reduce the distance so it is reduced according to performance.
                float actualDistance = Performances.ReduceFloatAccordingToLevel(distanceToDisableDefault);

                float distance = Vector3.Distance(transform.position, _player.transform.position);
                // Performances scales the disable distance down with the performance level, so
                // lower levels stop flock movement closer to the player.
                _shouldUpdateFlock = distance < actualDistance;

                // Gradually increase number of frame to skip when getting closer to limit.
                float progression = Mathf.InverseLerp(0f, actualDistance, distance);
                // Skipping starts past half the distance. With an effective distance of 40 and the
                // player 30 away, progression is 0.75 and 4 × 0.75 rounds to 3 frames. At or
                // beyond 40, InverseLerp clamps to 1, giving 4.
                _framesToSkip = progression > 0.5f
                    ? Mathf.RoundToInt(_maxFrameToSkip * progression)
                    : 0;

                // Special trick for flock to avoid flickering when getting closer to player.
                SetStatutsOfFlockChildren(distance < actualDistance * 2.5f);
            }
        }

        /// <summary>
        /// Children stay visible up to 2.5 times the effective distance, which is farther than the
        /// move limit. With a distance of 40, they move within 40 and are still shown up to 100.
        /// The method toggles every tracked child that has not been destroyed.
        /// </summary>
        private void SetStatutsOfFlockChildren(bool enabled)
        {
            if (_flockContainer != null && flockChildren != null)
            {
                foreach (FlockChild child in flockChildren)
                {
                    if (child != null && child.gameObject != null)
                    {
                        child.gameObject.SetActive(enabled);
                    }
                }
            }
        }

        /// <summary>
        /// Each new child is placed under the container, linked to this controller and tracked in
        /// flockChildren. Position and scale are randomised only when an area collider is set.
        /// </summary>
        public void AddToFlock(GameObject flockChildPrefab, int numOfFlockChildren)
        {
            CreateContainer();

            if (flockChildPrefab.GetComponent<FlockChild>() == null)
            {
                ErrorsHandler.CriticalError("/!\\ Trying to add a Flock without FlockChild component", gameObject);
            }

            if (flockChildren == null)
            {
                flockChildren = new List<FlockChild>();
            }

            for (int i = 0; i < numOfFlockChildren; i++)
            {
                GameObject child = Instantiate(flockChildPrefab, _flockContainer.transform);
                FlockChild childComponent = child.GetComponent<FlockChild>();
                childComponent.SetFlockController(this);
                flockChildren.Add(childComponent);

                if (areaCollider != null)
                {
                    Vector3 range = new Vector3(
                        Random.Range(0, areaCollider.bounds.extents.x),
                        Random.Range(0, areaCollider.bounds.extents.y),
                        Random.Range(0, areaCollider.bounds.extents.z)
                    );

                    // Each axis is drawn from 0 up to the box's half-extent, relative to the
                    // container origin.
                    child.transform.localPosition = range;
                    // With sizeOfChildren 1 and sizeVariation 0.2, the uniform scale falls between
                    // 0.8 and 1.2.
                    float newRescale = sizeOfChildren + Random.Range(sizeVariation * -1, sizeVariation);
                    child.transform.localScale = new Vector3(newRescale, newRescale, newRescale);
                }
            }
        }

        /// <summary>
        /// Children are matched by the flock group of the given prefab, not by prefab identity. At
        /// most numOfFlockChildren matching children are removed, starting from the last one in the
        /// container.
        /// </summary>
        public void RemoveFromFlock(GameObject flockChildPrefab, int numOfFlockChildren)
        {
            FlockChild flockPrefab = flockChildPrefab.GetComponent<FlockChild>();
            if (flockPrefab == null)
            {
                ErrorsHandler.CriticalError("/!\\ Trying to remove a Flock without FlockChild component", gameObject);
            }
            Group flockGroup = flockPrefab.GetFlockGroup();

            // The array is a snapshot, so removing entries from flockChildren during the loop does
            // not affect iteration. Destroy is deferred, so destroyed children still appear in the
            // snapshot.
            FlockChild[] fcs = _flockContainer.transform.GetComponentsInChildren<FlockChild>();
            int numRemoved = 0;
            for (int i = fcs.Length-1; i > -1; i--)
            {
                FlockChild fc = fcs[i];
                if (fc.GetFlockGroup() == flockGroup)
                {
                    Destroy(fc.gameObject);
                    numRemoved++;
                    flockChildren.Remove(fc);
                    if (numRemoved >= numOfFlockChildren)
                    {
                        break;
                    }
                }
            }
        }

        public float GetSpeedMultiplier()
        {
            return speedMultiplier;
        }

        public float GetRotationSpeedMultiplier()
        {
            return rotationSpeedMultiplier;
        }

        public Bounds GetAreaBounds()
        {
            return areaCollider.bounds;
        }

        public bool GetShoudUpdateFlockChildren()
        {
            return _shouldUpdateFlock;
        }

        public int GetFramesToSkip()
        {
            return _framesToSkip;
        }

        /// <summary>
        /// The container is not a child of this object, so it has to be destroyed explicitly here.
        /// </summary>
        protected override void OnDestroyImpl()
        {
            Destroy(_flockContainer);
        }

        /// <summary>
        /// Because the container is detached, deactivating this object would not hide the children
        /// on its own. OnEnable reverses this.
        /// </summary>
        void OnDisable()
        {
            if (_flockContainer != null)
            {
                _flockContainer.SetActive(false);
            }
        }

        void OnEnable()
        {
            if (_flockContainer != null)
            {
                _flockContainer.SetActive(true);
            }
        }
    }
}
