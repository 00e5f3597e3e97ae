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
      TerraformStage globalStage1 = this.terraformStagesHandler.GetCurrentGlobalStage();
      TerraformStage globalStage2 = this.terraformStagesHandler.GetNextGlobalStage();
      this.percentageProcess.text = this.terraformStagesHandler.GetNextGlobalStageCompletion().ToString("F2") + "%";
      if (!(globalStage1 != this.previousCurrentStage))
        return;
      this.evolutionContainer.SetActive(globalStage2 != null);
      this.doneContainer.SetActive(globalStage2 == null);
      if (globalStage2 != null)
      {
        this.previousCurrentStage = globalStage1;
        this.currentStageImage.sprite = globalStage1.GetStageImage();
        this.currentStageName.text = Readable.GetTerraformStageName(globalStage1);
        this.nextStageImage.sprite = globalStage2.GetStageImage();
        this.nextStageName.text = Readable.GetTerraformStageName(globalStage2);
      }
      else
        this.StopAllCoroutines();
    }

    void OnDisable() => this.StopAllCoroutines();
  }
}
