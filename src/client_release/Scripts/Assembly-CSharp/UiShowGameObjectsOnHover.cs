/*
 * Shows or hides every object in hoverContent together; all are hidden when the component starts.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace SpaceCraft
{
  public class UiShowGameObjectsOnHover : MonoBehaviour
  {
    public List<GameObject> hoverContent;

    void Start() => this.SetInfosBoxVisibility(false);

    public void SetInfosBoxVisibility(bool show)
    {
      foreach (GameObject content in this.hoverContent)
        content.SetActive(show);
    }
  }
}
