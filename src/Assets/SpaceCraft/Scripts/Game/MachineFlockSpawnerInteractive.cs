using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Show gameobject based depending on the spawnedItem
    /// </summary>
    public class MachineFlockSpawnerInteractive : MonoBehaviour
    {
        public System.Collections.Generic.List<DataConfig.ItemSubCategory> subCategories;
        public System.Collections.Generic.List<GameObject> gameObjectsToShow;
        public System.Collections.Generic.List<GameObject> gameObjectsToHide;

        // Start is called before the first frame update
        void Start()
        {
            HideAll();
        }

        /// <summary>
        /// Hide gameObjectsToHide and Show gameObjectsToShow
        /// </summary>
        /// <param name="_group"></param>
        public void OnSpawnChange(GroupItem _group, bool _addedFlock)
        {
            // HideAll resets every pair first, so only the most recently changed subcategory shows
            // its state.
            HideAll();
            int index = subCategories.IndexOf(_group.GetItemSubCategory());
            if (index >= 0)
            {
                // gameObjectsToShow and gameObjectsToHide are read at the subCategories position
                // and must be at least as long.
                gameObjectsToShow[index].SetActive(_addedFlock);
                gameObjectsToHide[index].SetActive(!_addedFlock);
            }
        }

        private void HideAll()
        {
            foreach (GameObject gameObject in gameObjectsToShow)
            {
                gameObject.SetActive(false);
            }
            foreach (GameObject gameObject in gameObjectsToHide)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
