/*
 * Edits the text of an in-world text object: the field is loaded from the object when bound, and
 * every change is written straight back.
 */
using TMPro;
using UnityEngine;
namespace SpaceCraft
{
    /// <summary>
    /// This window manage the edition of a text in world
    /// </summary>  
    public class UiWindowTextInput : UiWindow
    {
        #region fields
        /// <summary>
        /// WorldObject linked to this UI
        /// </summary>  
        private WorldObjectText worldObjectText;

        public TMP_InputField inputField;

        #endregion

        public override DataConfig.UiType GetUiIdentifier() {
            // Also turns off the post-processing layer for this window.
            _shouldDisplayPostProcessLayer = false;
            _uiIdentifier = DataConfig.UiType.TextInput; 
            return _uiIdentifier; 
        }




        public override void OnOpen()
        {
            base.OnOpen();
        }

        public void SetTextWorldObject(WorldObjectText _worldObjectText)
        {
            inputField.ActivateInputField();
            worldObjectText = _worldObjectText;
            inputField.text = worldObjectText.GetText();
        }

        public void OnChangeText()
        {
            // Called on each edit, so the object always holds the field's current text.
            worldObjectText.SetText(inputField.text);
        }

        public override void OnClose()
        {
            base.OnClose();
        }
    }
}
