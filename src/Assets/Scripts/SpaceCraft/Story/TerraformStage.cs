/*
 * Asset naming a terraform stage: which world unit it tracks, the value at which the stage begins,
 * and its icon. Fields are serialized privately and exposed only through getters, so code can read
 * them but not change them.
 */
using System.Diagnostics.Tracing;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "TerraformStage", menuName = "Planet Crafter/TerraformStage", order = 0)]
    public class TerraformStage : ScriptableObject
    {
        [SerializeField]
        private string id;
        
        [SerializeField]
        private DataConfig.WorldUnitType unitType;
        
        [SerializeField]
        private float startValue;
        
        [SerializeField]
        private Sprite icon;

        public string GetTerraId()
        {
            return id;
        }
        
        public float GetStageStartValue()
        {
            return startValue;
        }
        
        public Sprite GetStageImage()
        {
            return icon;
        }

        public DataConfig.WorldUnitType GetWorldUnitType()
        {
            return unitType;
        }
    }
}
