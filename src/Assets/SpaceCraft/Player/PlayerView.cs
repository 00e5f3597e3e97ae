using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    // The player's view flashes when hurt: the damage overlay darkens the screen, then fades away.
    public class PlayerView : MonoBehaviour
    {
        public Image damageOverlay;
        public float fadeDuration = 1f;

        // visibleRatio: how much of the view stays visible at the hit (lower is a harder hit).
        public void GetDamage(float visibleRatio)
        {
            if (damageOverlay == null)
            {
                return;
            }
            Color color = damageOverlay.color;
            color.a = Mathf.Max(color.a, Mathf.Clamp01(1f - visibleRatio));
            damageOverlay.color = color;
        }

        private void Update()
        {
            if (damageOverlay == null || damageOverlay.color.a <= 0f)
            {
                return;
            }
            Color color = damageOverlay.color;
            color.a = Mathf.Max(0f, color.a - Time.deltaTime / Mathf.Max(fadeDuration, 0.01f));
            damageOverlay.color = color;
        }
    }
}
