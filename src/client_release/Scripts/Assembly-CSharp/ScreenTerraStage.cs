/*
 * Shows the current and next global terraform stages with their images and names, plus the
 * completion toward the next stage. A coroutine refreshes this while the object is enabled. The
 * percentage updates on every tick, but the images and names change only when the current stage
 * differs from the last one shown. Once there is no next stage, the done container replaces the
 * evolution container and refreshing stops.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
  public class ScreenTerraStage : MonoBehaviour
  {
    [SerializeField]
    public float updateInterval;
    private TerraformStagesHandler terraformStagesHandler;
    public Image currentStageImage;
    public TextMeshProUGUI currentStageName;
    public Image nextStageImage;
    public TextMeshProUGUI nextStageName;
    public TextMeshProUGUI percentageProcess;
    public GameObject evolutionContainer;
    public GameObject doneContainer;
    private TerraformStage previousCurrentStage;

    void OnEnable()
    {
      this.terraformStagesHandler = Managers.GetManager<TerraformStagesHandler>();
      // Intervals at or below 0.1 seconds, including zero or negative values, are raised to 0.1.
      if (this.updateInterval <= 0.100000001490116)
        this.updateInterval = 0.1f;
      this.StartCoroutine(this.RefreshDisplay(this.updateInterval));
    }

    private IEnumerator RefreshDisplay(float timeRepeat)
    {
      while (true)
      {
        this.RefreshDisplay();
        yield return new WaitForSeconds(timeRepeat);
      }
    }

    private void RefreshDisplay()
    {
      TerraformStage currentStage = this.terraformStagesHandler.GetCurrentGlobalStage();
      TerraformStage nextStage = this.terraformStagesHandler.GetNextGlobalStage();
      // Shown with two decimals, so a completion of 42.5 reads 42.50%.
      this.percentageProcess.text = this.terraformStagesHandler.GetNextGlobalStageCompletion().ToString("F2") + "%";
      if (!(currentStage != this.previousCurrentStage))
        return;
      this.evolutionContainer.SetActive(nextStage != null);
      this.doneContainer.SetActive(nextStage == null);
      if (nextStage != null)
      {
        this.previousCurrentStage = currentStage;
        this.currentStageImage.sprite = currentStage.GetStageImage();
        this.currentStageName.text = Readable.GetTerraformStageName(currentStage);
        this.nextStageImage.sprite = nextStage.GetStageImage();
        this.nextStageName.text = Readable.GetTerraformStageName(nextStage);
      }
      else
        this.StopAllCoroutines();
    }

    void OnDisable() => this.StopAllCoroutines();
  }
}
