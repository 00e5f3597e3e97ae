/*
 * Drives the space view shown around docking. Start is a coroutine that polls each frame until a
 * WorldUnitsHandler exists and reports its units initialized, then sets up the planet view with
 * the loaded planet's id and terraformation value and hides the main container. SetVisibiltity
 * shows or hides the view, clears previous rocket icons on every call, and when showing creates
 * randomly rotated icons and applies the camera field of view and the planet rotation flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class SpaceViewHandler : MonoBehaviour
    {
        public GameObject mainContainer;
        public GameObject rocketIconTemplate;
        public GameObject rocketIconsContainer;
        public SpacePlanetView spacePlanetView;
        private Camera _spaceCamera;

        private System.Collections.IEnumerator Start()
        {
            _spaceCamera = GetComponentInChildren<Camera>();

            WorldUnitsHandler worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            // The manager may not be registered or ready on the first frames, so it is fetched
            // again each frame until its units are initialized.
            while (worldUnitsHandler == null || !worldUnitsHandler.AreUnitsInited())
            {
                worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                yield return null;
            }

            spacePlanetView.InitPlanetSpaceView(Managers.GetManager<PlanetLoader>().GetPlanetData().GetPlanetId());
            spacePlanetView.SetPlanetChangeColors(worldUnitsHandler.GetUnit(WorldUnitType.Terraformation).GetValue());
            mainContainer.SetActive(false); // Will be shown when docking is done via events
        }

        /// <summary>
        /// Set triggered by events
        /// </summary>
        public void SetVisibiltity(bool show, int rocketNumber = 0, int fov = 75, bool isPlanetRotating = true)
        {
            mainContainer.SetActive(show);
            GameObjects.DestroyAllChildren(rocketIconsContainer, false);

            if (!show)
            {
                return;
            }

            // The template is kept inactive so only the activated clones are visible.
            rocketIconTemplate.SetActive(false);
            for (int i = 0; i < rocketNumber; i++)
            {
                GameObject currentRocket = Instantiate(rocketIconTemplate, rocketIconsContainer.transform);
                currentRocket.SetActive(true);
                currentRocket.transform.rotation = UnityEngine.Random.rotation;
                currentRocket.transform.localPosition = new Vector3(0, 0, 0);

                // The check runs after instantiating, so at most 1002 icons are made: a
                // rocketNumber of 5000 creates clones for i from 0 to 1001.
                if (i > 1000)
                {
                    break;
                }
            }
            // Field of view and rotation are only applied when showing, since hiding returns
            // earlier.
            _spaceCamera.fieldOfView = fov;
            spacePlanetView.SetPlanetRotationStatus(isPlanetRotating);
        }

        public void RotatePlanet(int rotationVector)
        {
            spacePlanetView.SetPlanetRotation(rotationVector);
        }


    }
}
