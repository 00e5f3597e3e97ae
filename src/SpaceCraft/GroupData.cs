using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GroupData : ScriptableObject
    {

#if UNITY_EDITOR
        public bool openEditor;
        [NonSerialized]
        public bool amountsNeedsSave;
#endif
        public string id;

        public GameObject associatedGameObject;

        public Sprite icon;
        public List<GroupDataItem> recipeIngredients;
        public bool hideInCrafter;
        [Tooltip("Terraformation = 0 : unlocked from start. Null = not unlocked from start (could be from blueprint, or story event)")]
        public DataConfig.WorldUnitType unlockingWorldUnit;
        public float unlockingValue;
        public TerraformStage terraformStageUnlock;
        [Tooltip("If this is set, deconstructing this object will give the player it's recipe")]
        public bool lootRecipeOnDeconstruct;

        public DataConfig.TradeCategory tradeCategory;
        public int tradeValue;
        [Header("Inventory")]
        public int inventorySize;
        public List<int> secondaryInventoriesSize;

        [Header("Planets")]
        public List<PlanetData> availableOnlyInPlanets;
    }
}
