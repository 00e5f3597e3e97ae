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
      if ((double) this.updateInterval <= 0.100000001490116)
        this.updateInterval = 0.1f;
      this.StartCoroutine(this.RefreshDisplay(this.updateInterval));
    }

    private IEnumerator RefreshDisplay(float timeRepeat)
    {
      while (true)
      {
        this.RefreshDisplay();
        yield return (object) new WaitForSeconds(timeRepeat);
      }
    }

    private void RefreshDisplay()
    {
      TerraformStage globalStage1 = this.terraformStagesHandler.GetCurrentGlobalStage();
      TerraformStage globalStage2 = this.terraformStagesHandler.GetNextGlobalStage();
      this.percentageProcess.text = this.terraformStagesHandler.GetNextGlobalStageCompletion().ToString("F2") + "%";
      if (!((Object) globalStage1 != (Object) this.previousCurrentStage))
        return;
      this.evolutionContainer.SetActive((Object) globalStage2 != (Object) null);
      this.doneContainer.SetActive((Object) globalStage2 == (Object) null);
      if ((Object) globalStage2 != (Object) null)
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
