/*
 * Fills one genetic-trait row: the trait's name, its icon, a colour swatch and a numeric value.
 * The row can come from a world object or from a trait data record, and both paths share one
 * colour and value routine; a trait type of Null leaves the row as it was.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class GeneticTraitInfoDisplayer : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI geneticsTraitNameText;
        public Image geneticsTraitTypeImage;
        public Image geneticsColorImage;
        public TMPro.TextMeshProUGUI geneticsTraitValue;
        /// <summary>
        /// Only these trait types show the colour swatch; for any other type the swatch is hidden
        /// even when its colour is set.
        /// </summary>
        private List<DataConfig.GeneticTraitType> geneticTraitTypesToShowColor = new List<DataConfig.GeneticTraitType>
        {
            DataConfig.GeneticTraitType.ColorA,
            DataConfig.GeneticTraitType.ColorB,
            DataConfig.GeneticTraitType.PatternColor
        };

        public void SetGeneticsDisplayWorldObject(WorldObject worldObject)
        {
            DataConfig.GeneticTraitType traitType = worldObject.GetGeneticTraitType();
            if (traitType == DataConfig.GeneticTraitType.Null)
                return;

            geneticsTraitNameText.text = Readable.GetGeneticTraitName(traitType);
            geneticsTraitTypeImage.sprite = Managers.GetManager<VisualsResourcesHandler>().GetGeneticTraitSprite(traitType);
            Color color = worldObject.GetColor();
            UpdateColorAndValue(color, traitType, worldObject.GetGeneticTraitValue());
        }
        
        public void SetGeneticsDisplayTrait(GeneticTraitData geneticTrait)
        {
            if (geneticTrait.GetGeneticTraitType() == DataConfig.GeneticTraitType.Null)
                return;

            geneticsTraitNameText.text = Readable.GetGeneticTraitName(geneticTrait.GetGeneticTraitType());
            geneticsTraitTypeImage.sprite = Managers.GetManager<VisualsResourcesHandler>().GetGeneticTraitSprite(geneticTrait.GetGeneticTraitType());
            UpdateColorAndValue(geneticTrait.GetTraitColor(), geneticTrait.GetGeneticTraitType(), geneticTrait.GetTraitValue());
        }
        

        private void UpdateColorAndValue(Color color, DataConfig.GeneticTraitType traitType, int traitValue)
        {
            // Black means "no colour": the swatch goes fully transparent and its active state is
            // left as it was. Any other colour is shown opaque, whatever its alpha was.
            if (color != Color.black)
            {
                geneticsColorImage.color = new Color(color.r, color.g, color.b, 1);
                geneticsColorImage.gameObject.SetActive(geneticTraitTypesToShowColor.Contains(traitType));
            }
            else
            {
                geneticsColorImage.color = new Color(color.r, color.g, color.b, 0);
            }
            // A value of zero shows as blank, not as "0".
            if (traitValue != 0)
                geneticsTraitValue.text = traitValue.ToString();
            else
                geneticsTraitValue.text = "";
        }
    }
}
