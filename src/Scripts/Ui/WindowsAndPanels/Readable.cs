/*
 * Builds player-facing strings by joining a key prefix with an id or enum name and looking the
 * result up in Localization. Prefixes come from GameConfig fields or from literals such as
 * "GameMode_". Only GetGroupName has a fallback: when the lookup returns an empty string it
 * returns the raw group id. The unit generation and date methods append extra text to the
 * looked-up label; the rest return the lookup as is.
 */
using UnityEngine;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public static class Readable
    {
        public static string GetGroupName(Group _group)
        {
            // The key is the group-name prefix followed by the group's id.
            string localizedName = Localization.GetLocalizedString(GameConfig.localizationGroupNameId + _group.GetId());
            if (localizedName == "")
            {
                return _group.GetId();
            }
            return localizedName;
        }

        public static string GetGroupDescription(Group _group)
        {
            return Localization.GetLocalizedString(GameConfig.localizationGroupDescriptionId + _group.GetId());
        }

        public static string GetGroupCategory(GroupCategory _groupCategory)
        {
            // Enum ToString gives the member name, so renaming a member of any enum used in these
            // keys changes which localization entry is read.
            return Localization.GetLocalizedString(GameConfig.localizationGroupCategoryId + _groupCategory.ToString());
        }

        public static string GetReadableUnitGeneration(WorldUnitType _worldUnitType, float _unitValue)
        {
            // Example: a unit value of 0.5 gives "<label> : 0.5 /s"; float.ToString follows the
            // current culture, so the decimal separator can differ.
            return Localization.GetLocalizedString(GameConfig.localizationWorldUnitId + _worldUnitType.ToString()) + " : " + _unitValue.ToString() + " /s";
        }

        public static string GetWorldUnitLabel(WorldUnitType _worldUnitType)
        {
            return Localization.GetLocalizedString(GameConfig.localizationWorldUnitId + _worldUnitType.ToString());
        }

        public static string GetMultiplerLabel(WorldUnitType _worldUnitType)
        {
            return Localization.GetLocalizedString(GameConfig.localizationMultiplierId + _worldUnitType.ToString());
        }

        public static string GetTerraformStageName(TerraformStage _terraStage)
        {
              return Localization.GetLocalizedString(GameConfig.localizationTerraStageId + _terraStage.GetTerraId());
        }

        public static string GetDateString(MessageData _messageData)
        {
            // Puts the localized date label, a space, then the year the message was sent.
            return Localization.GetLocalizedString("Message_Date") + " " + _messageData.GetYearSent();
        }

        public static string GetModeLabel(GameSettingMode _gameMode)
        {
            return Localization.GetLocalizedString("GameMode_" + _gameMode.ToString());
        }

        public static string GetModeDescription(GameSettingMode _gameMode)
        {
            return Localization.GetLocalizedString("GameMode_Desc_" + _gameMode.ToString());
        }

        /// <summary>
        /// The planet key is built from the id field directly.
        /// </summary>
        public static string GetPlanetLabel(PlanetData planet)
        {
            return Localization.GetLocalizedString("Planet_" + planet.id);
        }

        public static string GetPlanetDescription(PlanetData planet)
        {
            return Localization.GetLocalizedString("Planet_Desc_" + planet.id);
        }

        /// <summary>
        /// The argument is placed in the key exactly as given, so it has to match the localization
        /// entry name character for character.
        /// </summary>
        public static string GetGameSettingsLabel(string _variableNameOfJsonableGameSettings)
        {
            return Localization.GetLocalizedString("GameSettings_" + _variableNameOfJsonableGameSettings);
        }

        public static string GetGameSettingsInfos(string _variableNameOfJsonableGameSettings)
        {
            return Localization.GetLocalizedString("GameSettings_Infos_" + _variableNameOfJsonableGameSettings);
        }

        public static string GetGeneticTraitName(GeneticTraitType _geneticTraitType)
        {
            return Localization.GetLocalizedString("GeneticTrait_name_" + _geneticTraitType.ToString());
        }

        public static string GetGeneticTraitDescription(GeneticTraitType _geneticTraitType)
        {
            return Localization.GetLocalizedString("GeneticTrait_desc_" + _geneticTraitType.ToString());
        }
    }
}
