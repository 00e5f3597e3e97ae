using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The HUD parts of the player's equipment and effects: the effect icon that PlayerEffects copies for each active
    // effect (the first child of "Effects"), and the compass band that the compass chip shows (CanvasCompass).
    public static class PlayerHudBuilder
    {
        public static void Build(GameObject hudBase, GameObject effects)
        {
            UiActiveEffectIcon effectIcon = Ui.Node("EffectVisual", effects).AddComponent<UiActiveEffectIcon>();
            effectIcon.iconImage = Ui.Image("Icon", effectIcon.gameObject);
            effectIcon.iconCompletionBackground = Ui.Image("Completion", effectIcon.gameObject);

            // Made inactive, and activated only after CanvasCompass has its band. Unity runs Awake
            // and OnEnable at activation, so the field is already set by then.
            GameObject compass = Ui.Node("Compass", hudBase, false);
            compass.AddComponent<CanvasCompass>().compass = Ui.Node("CompassBand", compass).AddComponent<RawImage>();
            compass.SetActive(true);
        }
    }
}
