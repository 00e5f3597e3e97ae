/*
 * Holds the on/off choices for the tooltip's optional sections. All of them start off except the
 * category icon and the greying of unavailable ingredients, which start on; GroupList and
 * GroupLoadingDisplayer create instances, and EventHoverShowGroup is handed them.
 */
namespace SpaceCraft
{
    public class GroupInfosDisplayerBlocksSwitches
    {
        public bool showDescription { get; set; } = false;

        public bool showActions { get; set; } = false;

        public bool showRecipe { get; set; } = false;

        public bool showUnits { get; set; } = false;

        public bool showUnlockables { get; set; } = false;
        
        public bool showUnlockablesFullUnit { get; set; } = false;

        public bool showMultipliers { get; set; } = false;

        public bool showInfos { get; set; } = false;

        public bool showIngredientsFromEquipment { get; set; } = false;

        public bool showCategoryIcon { get; set; } = true;
        
        public bool showIngredientsAvailibility { get; set; } = true;

        public bool showGeneticTraitForGroup { get; set; } = false;
    }
}
