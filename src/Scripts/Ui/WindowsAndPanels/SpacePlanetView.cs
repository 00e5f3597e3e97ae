/*
 * Shows an instance of the current planet's space-view prefab and forwards rotation and color
 * changes to it. InitPlanetSpaceView picks the PlanetData whose id matches, falling back to the
 * first entry, and InitSpaceView replaces the container's contents with a fresh instance, caching
 * its PlanetChanger and Turn_Move. The three setters do nothing until an instance exists. Start
 * reports a critical error when no planets are configured.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace SpaceCraft
{
    public class SpacePlanetView : MonoBehaviour
    {
        public GameObject planetContainer;
        public List<PlanetData> availablePlanets;
        private Turn_Move _planetRotation;
        private PlanetChanger _planetChanger;

        private void Start()
        {
            if (availablePlanets.Count == 0)
            {
                ErrorsHandler.CriticalError("SpacePlanetView has no planets available", gameObject, true);
            }
        }

        public void InitPlanetSpaceView(string planetId)
        {
            foreach (PlanetData planet in availablePlanets)
            {
                if (planet.GetPlanetId() == planetId)
                {
                    InitSpaceView(planet);
                    return;
                }
            }
            // in any other case, the first plane (probably mars) is displayed
            InitSpaceView(availablePlanets[0]);
        }

        private void InitSpaceView(PlanetData planetData)
        {
            // Old children are removed first so only one planet instance lives in the container.
            GameObjects.DestroyAllChildren(planetContainer, false);
            GameObject newPlanet = Instantiate(planetData.GetPlanetSpaceView(), planetContainer.transform);
            _planetChanger = newPlanet.GetComponent<PlanetChanger>();
            _planetChanger.Init();
            _planetRotation = newPlanet.GetComponent<Turn_Move>();
        }

        public void SetPlanetRotationStatus(bool isRotating)
        {
            if (_planetRotation != null)
            {
                _planetRotation.enabled = isRotating;
            }
        }

        public void SetPlanetRotation(float rotationVector)
        {
            if (_planetChanger != null)
            {
                // The same amount is applied to all three axes, relative to the current rotation:
                // a value of 2 turns the planet 2 degrees around x, y and z on each call.
                _planetChanger.gameObject.transform.Rotate(rotationVector, rotationVector, rotationVector);
            }
        }

        public void SetPlanetChangeColors(float terraformationValue)
        {
            if (_planetChanger != null)
            {
                _planetChanger.SetColors(terraformationValue);
            }
        }


    }
}
