/*
 * Initializes the child PlanetChanger on start and sets its colors from the current Terraformation
 * world unit value.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class MachinePlanetChanger : MonoBehaviour
    {

        void Start()
        {
            PlanetChanger planetChanger = GetComponentInChildren<PlanetChanger>();
            float value = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Terraformation).GetValue();
            planetChanger.Init();
            planetChanger.SetColors(value);
        }
    }
}
