/*
 * Loads a planet scene additively and fades out the loading screen once it is ready. LoadPlanet
 * resolves a PlanetData by index. LoadScene shows the screen and loads the scene unless one with
 * that name is already open. HandleDataAfterLoad then sets the _isLoaded flag, which FadeLoading
 * polls after the local player has started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SpaceCraft
{
    public class PlanetLoader : MonoBehaviour
    {
        public GameObject loadingScreen;
        /// <summary>
        /// Callbacks fired when the planet scene is ready; the delegate is cleared after firing, so
        /// each subscription runs once.
        /// </summary>
        public Action planetIsLoaded;
        public PlanetList planetList;

        private PlanetData _selectedPlanet;
        private bool _isLoaded;

        private GameObject _tmpCam;
        
        private void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() => { StartCoroutine(FadeLoading());});
        }

        /// <summary>
        /// Waits for the scene flag and the procedural instances, pauses half a second, then lowers
        /// the image alpha linearly from 1 to 0 over one second; at 0.25 s elapsed the alpha is
        /// 0.75.
        /// </summary>
        private IEnumerator FadeLoading()
        {
            while (!_isLoaded)
                yield return null;

            while (ProceduralInstancesHandler.Instance == null || !ProceduralInstancesHandler.Instance.IsReady)
                yield return null;

            yield return new WaitForSeconds(0.5f);

            //Little bug fix
            loadingScreen.transform.GetChild(0).gameObject.SetActive(false);

            float time = 1f;
            float currentTime = 0f;
            var image = loadingScreen.GetComponentInChildren<Image>(true);
            while (currentTime < time)
            {
                var color = image.color;
                color.a = 1f - (currentTime / time);
                image.color = color;
                yield return null;
                currentTime += Time.deltaTime;
            }

            loadingScreen.SetActive(false);
        }

        public void DestroyTmpCamera()
        {
            if (_tmpCam != null) DestroyImmediate(_tmpCam);
        }

        public void LoadPlanet(int index)
        {
            var planetData = planetList.GetPlanetList(true)[index];

            LoadScene(planetData);
        }

        private void LoadScene(PlanetData planetToLoad)
        {
            // Without a main camera, a temporary camera and audio listener are created so
            // something renders and hears while the scene loads; DestroyTmpCamera removes them.
            if (Camera.main == null)
            {
                _tmpCam = new GameObject("TmpCam");
                _tmpCam.AddComponent<Camera>();
                _tmpCam.AddComponent<AudioListener>();
            }

            loadingScreen.SetActive(true);

            var sceneName = planetToLoad.GetPlanetSceneName();

            _selectedPlanet = planetToLoad;

            for (var i = 0; i < SceneManager.sceneCount; i++)
            {
                // Completes synchronously with a null operation instead of starting a second load
                // of the same scene.
                if (string.CompareOrdinal(SceneManager.GetSceneAt(i).name, sceneName) == 0) //Already loaded
                {
                    HandleDataAfterLoad(null);
                    return;
                }
            }

            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive).completed += HandleDataAfterLoad;
        }

        private void HandleDataAfterLoad(AsyncOperation obj)
        {
            _isLoaded = true;

            planetIsLoaded?.Invoke();
            planetIsLoaded = null;
        }
        
        public bool GetIsLoaded()
        {
            return _isLoaded;
        }

        public PlanetData GetPlanetData()
        {
            return _selectedPlanet;
        }
    }
}
