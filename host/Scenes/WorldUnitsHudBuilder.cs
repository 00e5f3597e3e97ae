/*
 * Builds one "WorldUnits" node under the HUD base that carries two displayers, one for values and
 * one for rates, plus the no-energy alert on the HUD base itself. Each displayer gets a text list
 * and a unit list that are both produced by walking Shown in order, so the text at index i always
 * belongs to the unit at index i.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The HUD's world units: each unit's value (WorldUnitsDisplayer) and its gain per second (WorldUnitsGenerationDisplayer),
    // texts named "Unit<type>" and "Unit<type>Rate", and the nagging alert while the base lacks energy (AlertNoEnergy).
    public static class WorldUnitsHudBuilder
    {
        /// <summary>
        /// The order here sets both the text order and the unit order for both displayers, so
        /// reordering or adding a type keeps every text paired with its unit.
        /// </summary>
        private static readonly DataConfig.WorldUnitType[] Shown =
        {
            DataConfig.WorldUnitType.Terraformation, DataConfig.WorldUnitType.Oxygen, DataConfig.WorldUnitType.Heat,
            DataConfig.WorldUnitType.Pressure, DataConfig.WorldUnitType.Biomass, DataConfig.WorldUnitType.Energy
        };

        public static void Build(GameObject hudBase)
        {
            GameObject units = Ui.Node("WorldUnits", hudBase);
            WorldUnitsDisplayer values = units.AddComponent<WorldUnitsDisplayer>();
            values.updateInterval = 1;
            // An empty suffix gives names such as "UnitOxygen".
            values.textFields = Texts(units, "");
            // Each displayer gets its own list copied from the array, so changing one list leaves
            // the other and Shown untouched.
            values.correspondingUnit = new List<DataConfig.WorldUnitType>(Shown);
            WorldUnitsGenerationDisplayer rates = units.AddComponent<WorldUnitsGenerationDisplayer>();
            rates.updateInterval = 1;
            rates.textFields = Texts(units, "Rate");
            rates.correspondingUnit = new List<DataConfig.WorldUnitType>(Shown);

            hudBase.AddComponent<AlertNoEnergy>().noEnergyIcon = GroupAssets.Icon("NoEnergy");
        }

        private static List<TextMeshProUGUI> Texts(GameObject parent, string suffix)
        {
            List<TextMeshProUGUI> texts = new List<TextMeshProUGUI>();
            foreach (DataConfig.WorldUnitType type in Shown)
            {
                // The enum name is used as written, so Heat with the suffix "Rate" becomes
                // "UnitHeatRate".
                texts.Add(Ui.Text("Unit" + type + suffix, parent));
            }
            return texts;
        }
    }
}
