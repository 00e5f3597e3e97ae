/*
 * Drives panting and one-time low and critical alerts from the oxygen value; the alerts reset once
 * the value climbs above 30.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class PlayerGaugeOxygen : PlayerGauge<PlayerGaugeOxygen>
    {
        bool hasAlertedLow;
        bool hasAlertedCritical;

        protected override void GaugeVerifications()
        {
            if (!isInited) return;

            // Panting is set on every update whenever oxygen is 20 or less, independent of the
            // alert chain below.
            if (gaugeValue <= 20f)
            {
                playerAudio.SetIsPanting(true);
            }
            else
            {
                playerAudio.SetIsPanting(false);
            }

            // The alerts advance one step per update: low at 30 or below, then critical at 16 or
            // below on a later update, then the death sound at 0 or below once both alerts have
            // fired.
            if (gaugeValue > 30f)
            {
                hasAlertedLow = false;
                hasAlertedCritical = false;
            }
            else
            if (gaugeValue <= 30f && hasAlertedLow == false)
            {
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_WARN_OXYGEN_LOW", 3, "", "");
                globalAudioHandler.PlayAlertLow();
                hasAlertedLow = true;
            }
            else
            if (gaugeValue <= 16f && hasAlertedCritical == false)
            {
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_WARN_OXYGEN_CRITICAL", 3, "", "");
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
