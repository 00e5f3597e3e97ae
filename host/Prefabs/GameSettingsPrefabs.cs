using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The prefabs that the new-game settings window (GameSettingsUi) instantiates for each setting: a drop-down (its
    // label, arrow and list template with its item), an on/off button and a slider, each with its label and its tooltip.
    public static class GameSettingsPrefabs
    {
        public static GameObject DropDown()
        {
            return Objects.CreatePrefab("UiDropDownAndHover", root =>
            {
                root.AddComponent<RectTransform>();
                UiDropDownAndHover dropDown = root.AddComponent<UiDropDownAndHover>();
                dropDown.label = Ui.Text("Label", root);
                TMP_Dropdown list = Ui.Node("Dropdown", root).AddComponent<TMP_Dropdown>();
                PersistentCalls.Add(list.onValueChanged, dropDown.OnSelectionChanged);
                Ui.Text("Label", list.gameObject);
                Ui.Node("Arrow", list.gameObject);
                // The list's item: a hover on it shows its option's description.
                GameObject item = Ui.Text("Item", Ui.Node("Template", list.gameObject, false)).gameObject;
                PersistentCalls.Add(Ui.Trigger(item, EventTriggerType.PointerEnter), dropDown.OnHoverElement, item);
                PersistentCalls.Add(Ui.Trigger(item, EventTriggerType.PointerExit), dropDown.OnHoverOutElement);
                dropDown.uiTooltip = Tooltip(root);
            });
        }

        public static GameObject ButtonBool()
        {
            return Objects.CreatePrefab("UiButtonBool", root =>
            {
                root.AddComponent<RectTransform>();
                UiButtonBool buttonBool = root.AddComponent<UiButtonBool>();
                Ui.Button("Button", root, buttonBool.OnClick);
                buttonBool.checkMark = Ui.Image("CheckMark", root);
                buttonBool.label = Ui.Text("Label", root);
                buttonBool.uiTooltip = Tooltip(root);
            });
        }

        public static GameObject SliderFloat()
        {
            return Objects.CreatePrefab("UiSliderFloat", root =>
            {
                root.AddComponent<RectTransform>();
                UiSliderFloat sliderFloat = root.AddComponent<UiSliderFloat>();
                sliderFloat.textLabel = Ui.Text("Label", root);
                sliderFloat.slider = Ui.Slider("Slider", root);
                PersistentCalls.Add(sliderFloat.slider.onValueChanged, sliderFloat.OnSlide);
                sliderFloat.textValue = Ui.Text("Value", root);
                sliderFloat.uiTooltip = Tooltip(root);
            });
        }

        // UiTooltip requires a TMP_Dropdown beside it; it hides itself once started.
        private static UiTooltip Tooltip(GameObject parent)
        {
            UiTooltip tooltip = Ui.Node("Tooltip", parent).AddComponent<UiTooltip>();
            tooltip.hoverTextPlaceHolder = Ui.Text("Text", tooltip.gameObject);
            return tooltip;
        }
    }
}
