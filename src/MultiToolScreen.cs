/*
 * Drives the multitool screen: the illustration sprite for the current tool state, the left and
 * right arrows, and a light indicator. SetState maps Build and Deconstruct to their sprites and
 * any other state to the default one. ShowOrHideArrows shows both arrows only when more than one
 * state is enabled. The light indicator starts hidden until ShowLight turns it on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
	public class MultiToolScreen : MonoBehaviour
    {
        [SerializeField] public Image imageContainer;
        [SerializeField] public Sprite illustrationDefault;
        [SerializeField] public Sprite illustrationBuild;
        [SerializeField] public Sprite illustrationLight;
        [SerializeField] public Sprite illustrationDeconstruct;
        [SerializeField] public GameObject arrowLeft;
        [SerializeField] public GameObject arrowRight;
        [SerializeField] public GameObject lightContainer;

        private void Start()
        {
            lightContainer.SetActive(false);
        }

        public void SetState(DataConfig.MultiToolState _state)
        {
            SetImage(_state);
        }

        private void SetImage(DataConfig.MultiToolState _state)
        {
            if (_state == DataConfig.MultiToolState.Build)
            {
                imageContainer.sprite = illustrationBuild;
            }
            else if (_state == DataConfig.MultiToolState.Deconstruct)
            {
                imageContainer.sprite = illustrationDeconstruct;
            }
            else
            {
                imageContainer.sprite = illustrationDefault;
            }
        }

        public void ShowOrHideArrows(int numberOfStatesEnabled)
        {
            // With 0 or 1 enabled states there is nothing to switch to, so both arrows are hidden.
            arrowLeft.SetActive(numberOfStatesEnabled > 1);
            arrowRight.SetActive(numberOfStatesEnabled > 1);
        }

        public void ShowLight(bool _isOn)
        {
            lightContainer.SetActive(_isOn);
        }
    }
}
