/*
 * Balancing window, rebuilt on each open before the base OnOpen runs. For every water volume from
 * WaterHandler it lists the name with start and end terraform stage names, and for every non-null
 * configured TerraformStage its id with the unit text from WorldUnitsHandler. Entries are
 * separated by <br> tags.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    public class UiWindowBalancing : UiWindow
    {
        public TextMeshProUGUI waterInfos;
        public TextMeshProUGUI terraStageMoreInfos;
        public List<TerraformStage> terraStagesToList;

        public override DataConfig.UiType GetUiIdentifier()
        {
            // The identifier is assigned when it is asked for, so _uiIdentifier holds Balancing
            // only after the first call.
            _uiIdentifier = DataConfig.UiType.Balancing;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            DisplayInfos();
            base.OnOpen();
        }

        private void DisplayInfos()
        {
            List<GameObject> waterVolumes = Managers.GetManager<WaterHandler>().GetAllWaterVolumes();
            waterInfos.text = "";
            foreach (GameObject item in waterVolumes)
            {
                waterInfos.text += item.name;
                // Each water volume is read through its WorldUnitPositioning component, so every
                // volume needs one.
                waterInfos.text += " : " + Readable.GetTerraformStageName(item.GetComponent<WorldUnitPositioning>().GetStartTerraStage());
                waterInfos.text += " > " + Readable.GetTerraformStageName(item.GetComponent<WorldUnitPositioning>().GetEndTerraStage());
                waterInfos.text += "<br>";
            }
            terraStageMoreInfos.text = "";
            foreach (TerraformStage terraStage in terraStagesToList)
            {
                if (terraStage == null)
                {
                    continue;
                }
                terraStageMoreInfos.text += terraStage.GetTerraId() + " : ";
                terraStageMoreInfos.text += Managers.GetManager<WorldUnitsHandler>().GetDisplayStringUnitForTerraStage(terraStage);
                terraStageMoreInfos.text += "<br>";
            }


        }
    }
}
