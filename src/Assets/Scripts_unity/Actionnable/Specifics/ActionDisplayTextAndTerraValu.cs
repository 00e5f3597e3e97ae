/*
 * Shows localized text floating in the world while the object is hovered. When a terraform stage
 * is set, the text is followed by " : " and that stage's unit string. The text is placed 3 units
 * along the active player's aim ray and is shown to the player camera, and it is hidden on
 * hover-out or when the object is destroyed.
 */
using UnityEngine;

namespace SpaceCraft {
public class ActionDisplayTextAndTerraValu : Actionnable {
    public string localizedStringId;
    [Tooltip("If set, display ' : XXXX uPa' after the text. Can be null")]
    public TerraformStage terraStage;

    /// <summary>
    /// These three fields are static, so every instance shares them. They are filled together the
    /// first time playerSource is null.
    /// </summary>
    private static TextWorldDisplayer textWorldDisplayer;
    private static PlayerMainController playerSource;
    private static GameObject cameraGameObject;

    private void InitIfNeeded() {
        if (playerSource == null) {
            playerSource = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            textWorldDisplayer = Managers.GetManager<DisplayersHandler>().GetTextWorldDisplayer();
            cameraGameObject = playerSource.gameObject.GetComponentInChildren<Camera>().gameObject;
        }
    }
    
    public override void OnHover() {
        InitIfNeeded();
        string textToDisplay = Localization.GetLocalizedString(localizedStringId);
        // Without a stage, only the localized text is shown. With a stage, its display unit string
        // is appended after " : ".
        if (terraStage != null) {
            string displayString = Managers.GetManager<WorldUnitsHandler>().GetDisplayStringUnitForTerraStage(terraStage);
            textToDisplay += " : " + displayString;
        }
        
        textWorldDisplayer.ShowTo(textToDisplay, playerSource.GetAimController().GetAimRay().GetPoint(3f), cameraGameObject);
    }

    public override void OnHoverOut() {
        textWorldDisplayer.Hide();
    }

    private void OnDestroy() {
        if (textWorldDisplayer != null) {
            textWorldDisplayer.Hide();
        }
    }
}
}
