/*
 * Spawns map markers under a UI container and toggles that container's visibility.
 */
using SpaceCraft;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
  public class MapDisplayerHandler : MonoBehaviour
  {
    public GameObject mapMarkerGameObject;
    public GameObject uiContainer;

    private void Start()
    {
      // Runs once the local player has started and deactivates this whole object, so the map
      // begins hidden.
      Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted((Action) (() =>
          {
            Managers.GetManager<MapDisplayerHandler>();
            this.gameObject.SetActive(false);
          }));
    }

    public void AddMarker(Vector3 position, Sprite icon)
    {
      GameObject mapMarker = GameObject.Instantiate(mapMarkerGameObject, uiContainer.transform);
      // Only the world x and z are kept; every marker is placed at a fixed height of 900.
      mapMarker.transform.position = new Vector3(position.x, 900, position.z);
      mapMarker.GetComponent<MapMarker>().SetIcon(icon);
    }

    public void SetVisibility(bool show)
    {
      uiContainer.SetActive(show);
    }
  }
}
