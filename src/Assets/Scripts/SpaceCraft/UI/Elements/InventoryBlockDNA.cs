/*
 * Extends the inventory slot into a DNA slot. It carries a genetic trait type and an optional
 * flag, and can show that trait's sprite. SetOptionnalStatus switches between the optional border
 * and the plain border.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{

    public class InventoryBlockDNA : InventoryBlock
    {
        public DataConfig.GeneticTraitType geneticTraitType;
        public bool isOptionnal;
        public GameObject borderPlain;
        public GameObject borderOptionnal;

        public DataConfig.GeneticTraitType GetGeneticTraitType()
        {
            return geneticTraitType;
        }

        public bool GetIsOptionnal()
        {
            return isOptionnal;
        }

        public void SetGeneticTraitType(DataConfig.GeneticTraitType geneticTraitTypeSet)
        {
            geneticTraitType = geneticTraitTypeSet;
        }


        public void SetOptionnalStatus(bool isOptionnalParam)
        {
            borderOptionnal.SetActive(isOptionnalParam);
            borderPlain.SetActive(!isOptionnalParam);
            // The button's target graphic follows whichever border is visible, so the button's
            // transitions act on the border that can be seen.
            GetComponent<Button>().targetGraphic = (isOptionnalParam) ? borderOptionnal.GetComponent<Image>() : borderPlain.GetComponent<Image>();
            isOptionnal = isOptionnalParam;
        }

        public void SetGeneticTraitTypeSprite()
        {
            // The sprite comes from the trait type, not from a bound world object.
            groupImage.sprite = Managers.GetManager<VisualsResourcesHandler>().GetGeneticTraitSprite(geneticTraitType);
            groupImage.color = new Color(1, 1, 1, 1);
        }

    }
}
