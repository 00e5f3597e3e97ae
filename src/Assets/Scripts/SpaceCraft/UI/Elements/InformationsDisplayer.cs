/*
 * Posts timed messages by instantiating the information row prefab under the grid, filling it
 * through SetDisplay and scheduling its destruction after the given lifetime. Start removes any
 * children the grid already holds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class InformationsDisplayer : MonoBehaviour
    {
        public GameObject informationDisplayerGameObject;
        public GameObject grid;

        public void Start()
        {
            GameObjects.DestroyAllChildren(grid);
        }

        public void AddInformation(float _lifeTime, string _text, DataConfig.UiInformationsType _inforamtionType, Sprite _sprite = null)
        {
            // In trailer builds no message is created at all.
            if (GameConfig.IsTrailerBuild)
                return;

            GameObject info = Instantiate(informationDisplayerGameObject, grid.transform);
            info.GetComponent<InformationDisplayer>().SetDisplay(_text, _sprite, _inforamtionType);
            // Each row destroys itself after _lifeTime seconds.
            Destroy(info, _lifeTime);
        }

    }

}
