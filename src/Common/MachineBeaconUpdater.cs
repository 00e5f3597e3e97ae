/*
 * Places a screen-space canvas over a world point each frame and decides whether it shows. The
 * canvas is hidden while any UI window is open, when the player and the point are not both inside
 * or both outside a procedural instance, while the static HideBeacons flag is set, or when the
 * point is behind the camera. Camera.main is cached in a static field shared by all beacons.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class MachineBeaconUpdater : MonoBehaviour
    {
        public GameObject canvas;
        public GameObject canvasPosition;
        private RectTransform uiTransform;
        private PlayersManager playersManager;
        private WindowsHandler windowsHandler;

        /// <summary>
        /// Static so one lookup serves every beacon, and fetched again while null, before a main
        /// camera exists.
        /// </summary>
        private static Camera mainCamera;

        /// <summary>
        /// One switch for every beacon, read each frame.
        /// </summary>
        public static bool HideBeacons { get; set; }

        private void Start()
        {
            uiTransform = canvas.GetComponent<RectTransform>();
            playersManager = Managers.GetManager<PlayersManager>();
            windowsHandler = Managers.GetManager<WindowsHandler>();
        }

        // Update is called once per frame
        void Update()
        {
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }
            if (mainCamera != null && this.canvasPosition != null)
            {
                Vector3 position = canvasPosition.transform.position;
                // hide if ui opened
                if (windowsHandler != null && windowsHandler.GetHasUiOpen())
                {
                    // Returns before the canvas is positioned, so it keeps its last screen
                    // position.
                    canvas.SetActive(false);
                    return;
                }

                // hide if not in the same procedural world
                bool canBeShow = true;
                if (playersManager != null && playersManager.GetActivePlayerController() != null && ProceduralInstancesHandler.Instance != null)
                {
                    bool isPlayerInside = ProceduralInstancesHandler.Instance.IsInsideAnInstance(playersManager.GetActivePlayerController().transform.position, true);
                    bool isObjectInside = ProceduralInstancesHandler.Instance.IsInsideAnInstance(position, true);
                    // Shown only when the player and the point are both inside or both outside an
                    // instance.
                    canBeShow = isPlayerInside == isObjectInside;
                }

                if (HideBeacons)
                {
                    canBeShow = false;
                }

                if (canBeShow)
                {
                    // position
                    Vector3 posOnScreen = mainCamera.WorldToScreenPoint(position);
                    // Only the screen x and y are used; z is set to 0.
                    uiTransform.position = new Vector3(posOnScreen.x, posOnScreen.y, 0);
                    // hide if camera is facing position
                    bool positionVisible = math.dot(mainCamera.transform.forward, (position - mainCamera.transform.position)) > 0;
                    // A positive dot means the point is in front of the camera, since
                    // WorldToScreenPoint also gives a screen position for points behind it.
                    // Example: forward (0, 0, 1) and the point 5 units behind gives -5, so the
                    // canvas is hidden.
                    canBeShow = positionVisible;
                }
                canvas.SetActive(canBeShow);
            }
        }
    }
}
