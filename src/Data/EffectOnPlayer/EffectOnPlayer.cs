using UnityEngine;

namespace SpaceCraft
{
    // Object that has an effect on the player, such as consumables
    // Non monobehaviour class
    [CreateAssetMenu(fileName = "EffectOnPlayer", menuName = "Planet Crafter/EffectOnPlayer", order = 0)]
    public class EffectOnPlayer : ScriptableObject
    {
        public DataConfig.EffectOnPlayerType effectOnPlayer;
        /// <summary>
        /// Seconds. ActiveEffectOnPlayer copies this when it is created, so a change here affects
        /// only effects started afterwards.
        /// </summary>
        public int durationInSeconds;
        public string localizationDescriptionId;
        public Sprite icon;

        //Get duration
        public int GetEffectDuration()
        {
            return durationInSeconds;
        }

        //Get effect type
        public DataConfig.EffectOnPlayerType GetEffectType()
        {
            return effectOnPlayer;
        }

        //Get effect icon
        public Sprite GetEffectIcon()
        {
            return icon;
        }

        //Get localization
        public string GetLocalizationId()
        {
            return localizationDescriptionId;
        }
    }
}
