/*
 * Each frame sets _toHide active while no controller is in use (reversed by _inverse), and
 * inactive whenever the VisualsToggler manager reports hidden visuals. Disabling the component
 * deactivates it.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class HideForGamepad : MonoBehaviour
    {
        [SerializeField] GameObject _toHide;
        [SerializeField] bool _inverse;

        void Update()
        {
            if (_toHide == null)
                return;
                
            bool shouldHide = !GamepadConfig.Instance.GetIsUsingController();
            
            if (_inverse)
                shouldHide = !shouldHide;
                
            //Checking if hud is hided or not
            if (Managers.GetManager<VisualsToggler>() != null && Managers.GetManager<VisualsToggler>().IsHidden())
                shouldHide = false;
            
            // SetActive runs only on a change, not every frame.
            if (shouldHide != _toHide.activeSelf)
                _toHide.SetActive(shouldHide);
        }

        void OnDisable()
        {
            if (_toHide != null)
                _toHide.SetActive(false);
        }
    }
}
