/*
 * Holds the list of group definitions as an asset that StaticDataHandler reads on Awake. Its
 * private helpers edit the list or, in GenerateList, switch localization to English. GenerateList
 * then gathers keys for groups whose localized name is empty or null, logs them and copies them to
 * the clipboard.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "StaticAvailableObjects", menuName = "Planet Crafter/StaticAvailableObjects", order = 0)]
    public class StaticAvailableObjects : ScriptableObject
    {
        [Header("All available groups objects")]
        public List<GroupData> groupsData;

        private void GenerateNamesEmpty()
        {
            GenerateList();
        }

        private void MoveGroup(GroupData _groupToMove, GroupData _afterGroup)
        {
            int afterGroupIndex = groupsData.IndexOf(_afterGroup);
            groupsData.Remove(_groupToMove);
            groupsData.Insert(afterGroupIndex + 1, _groupToMove);
        }

        private void GenerateList()
        {
            Localization.SetCsvName("LocalizationSpaceCrafter");
            Localization.SetLangage("english");
            string _textToOutput = "";
            foreach (GroupData _group in groupsData)
            {
                string label = GameConfig.localizationGroupNameId + _group.id + "\n";
                label += GameConfig.localizationGroupDescriptionId + _group.id + "\n";
                string text = Localization.GetLocalizedString(GameConfig.localizationGroupNameId + _group.id);
                // Each such group contributes two lines, the name key and then the description
                // key, each built from a GameConfig prefix followed by the group id.
                if (text == "" || text == null)
                {
                    _textToOutput += label;
                }
            }
            Debug.Log(_textToOutput);
            GUIUtility.systemCopyBuffer = _textToOutput;
        }
    }
}
