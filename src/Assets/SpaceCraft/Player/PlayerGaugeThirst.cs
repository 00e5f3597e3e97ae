/*
 * Raises one-time low and critical thirst alerts; both reset when the value returns above 25.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class PlayerGaugeThirst : PlayerGauge<PlayerGaugeThirst>
    {
        bool hasAlertedLow;
        bool hasAlertedCritical;

        protected override void GaugeVerifications()
        {
            if (!isInited) return;

            // A drop straight from 40 to 5 fires only the low alert. The critical alert follows on
            // the next update that is still at or below 10, and the death sound requires both
            // alerts to have fired already.
            if (gaugeValue > 25f)
            {
                hasAlertedLow = false;
                hasAlertedCritical = false;
            }
            else
            if (gaugeValue <= 25f && hasAlertedLow == false)
            {
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_WARN_THIRST_LOW", 3, "", "");
                globalAudioHandler.PlayAlertLow();
                hasAlertedLow = true;
            }
            else
            if (gaugeValue <= 10f && hasAlertedCritical == false)
            {
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_WARN_THIRST_CRITICAL", 3, "", "");
                globalAudioHandler.PlayAlertCritical();
                hasAlertedCritical = true;
            }
            else
            if (gaugeValue <= 0)
            {
                playerAudio.PlayDie();
            }
        }
    }
}
