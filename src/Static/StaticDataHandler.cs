using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class StaticDataHandler : MonoBehaviour
    {
        private static StaticDataHandler Instance;
        private List<GroupData> groupsData;
        public StaticAvailableObjects staticAvailableObjects;

        private void Awake()
        {
            if (!Instance)
            {
                Instance = this;
                gameObject.transform.parent = null;
                // Holds a reference to the asset's list, not a copy.
                groupsData = staticAvailableObjects.groupsData;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        //Initialize the recipes used via the resource researchId.
        //Reserialize all the groups data with recipe and planet data info
        public void LoadStaticData()
        {
            // Null entries are skipped, and only constructible and item data become groups. Any
            // other GroupData type is not loaded.
            List<Group> loadedGroups = new List<Group>();
            foreach (GroupData group in groupsData)
            {
                if (group == null) continue;
                if (group is GroupDataConstructible)
                {
                    loadedGroups.Add(new GroupConstructible((GroupDataConstructible)group));
                }
                else if (group is GroupDataItem)
                {
                    loadedGroups.Add(new GroupItem((GroupDataItem)group));
                }
            }
            GroupsHandler.SetAllGroups(loadedGroups);

            foreach (Group group in GroupsHandler.GetAllGroups(false))
            {
                // Recipes are matched by id against the raw data. If two entries share an id, each
                // non-null recipe is set in turn and the last one stays.
                foreach (GroupData groupData in groupsData)
                {
                    if (groupData == null) continue;
                    if (groupData.id == group.id)
                    {
                        // With null ingredients no recipe is set on the group.
                        if (groupData.recipeIngredients != null)
                        {
                            Recipe recipe = new Recipe(groupData.recipeIngredients);
                            group.SetRecipe(recipe);
                        }
                    }
                }
            }
        }

        //Assign groups linked to the current planet to feed generator with the proper Groups.
        public void LoadStaticPlanetData(PlanetData currentPlanet)
        {
            // Assign groups linked to the current planet to feed generator with the proper Groups
            List<Group> loadedGroups = new List<Group>();
            // Reads groups set by LoadStaticData, so that must run first.
            foreach (Group group in GroupsHandler.GetAllGroups(false))
            {
                GroupData groupData = group.GetGroupData();
                // We must take into account the case with no restriction per planet
                if (groupData.availableOnlyInPlanets == null || groupData.availableOnlyInPlanets.Count==0 || groupData.availableOnlyInPlanets.Contains(currentPlanet))
                {
                    // A null or empty planet list means the group is available on every planet.
                    loadedGroups.Add(group);
                }
            }
            GroupsHandler.SetPlanetGroups(loadedGroups);
        }
    }
}
