/*
 * Switches between a biomass canvas and a no-biomass canvas based on the world's Biomass unit. A
 * coroutine polls every second until the units are ready, then every 30 seconds. Once biomass is
 * above zero, the biomass canvas stays up and polling stops.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
  public class ScreenTerraLevels : MonoBehaviour
  {
    private float checkIfBiomassHasChangedEvery = 30f;
    private float coroutineInterval = 1f;
    public GameObject canvasNoBiomass;
    public GameObject canvasBiomass;
    /// <summary>
    /// Static cache shared by all instances, fetched lazily and retried on each poll while still
    /// null.
    /// </summary>
    private static WorldUnitsHandler worldUnitsHandler;

    void Start()
    {
      this.canvasBiomass.SetActive(false);
      this.canvasNoBiomass.SetActive(false);
      this.StartCoroutine(this.DisplayDependingOnBiomass());
    }

    private IEnumerator DisplayDependingOnBiomass()
    {
      while (true)
      {
        this.SetDisplayDependingOnBiomass();
        // The field is read anew on each loop, so the switch to the slower interval takes effect
        // from the next wait.
        yield return new WaitForSeconds(this.coroutineInterval);
      }
    }

    private void SetDisplayDependingOnBiomass()
    {
      if (ScreenTerraLevels.worldUnitsHandler == null)
        ScreenTerraLevels.worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
      if (!(ScreenTerraLevels.worldUnitsHandler != null) || !ScreenTerraLevels.worldUnitsHandler.AreUnitsInited())
        return;
      this.coroutineInterval = this.checkIfBiomassHasChangedEvery;
      bool hasBiomass = ScreenTerraLevels.worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Biomass).GetValue() > 0.0;
      this.canvasBiomass.SetActive(hasBiomass);
      this.canvasNoBiomass.SetActive(!hasBiomass);
      if (!hasBiomass)
        return;
      this.StopAllCoroutines();
    }
  }
}
