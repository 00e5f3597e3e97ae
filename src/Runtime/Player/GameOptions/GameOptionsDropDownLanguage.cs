/*
 * Fills a dropdown with the localized language names and selects the stored language index. On
 * each change it switches the language, refreshes every LocalizedText including inactive ones, and
 * saves the index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameOptionsUtility
{
    [RequireComponent(typeof(Dropdown))]
    public class DropDownLanguage : MonoBehaviour
    {
        private void OnEnable()
        {
            Dropdown dropdown = GetComponent<Dropdown>();

            InitializeEntries(dropdown);
            dropdown.onValueChanged.AddListener(UpdateOptions);

            // The listener is already attached, so this assignment runs UpdateOptions when the
            // index differs; the explicit call below covers the case where it does not.
            dropdown.value = GameOption.Get<GeneralOption>().language;

            UpdateOptions(dropdown.value);
        }

        private void OnDisable()
        {
            GetComponent<Dropdown>().onValueChanged.RemoveListener(UpdateOptions);
        }

        public void InitializeEntries(Dropdown dropdown)
        {
            dropdown.options.Clear();

            // The stored setting is a position in this list, so the list order must stay the same
            // between runs.
            string[] languages = SpaceCraft.Localization.GetLangagesLocalized();

            foreach (string language in languages)
            {
                dropdown.options.Add(new Dropdown.OptionData(language));
            }
        }

        void UpdateOptions(int value)
        {
            // The language is picked by the displayed text, not by the index.
            SpaceCraft.Localization.SetLangageFromLocalizedString(GetComponent<Dropdown>().options[value].text);

            foreach (SpaceCraft.LocalizedText text in FindObjectsByType<SpaceCraft.LocalizedText>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                text.UpdateTranslation();
            }

            GameOption.Get<GeneralOption>().language = value;
        }
    }
}
