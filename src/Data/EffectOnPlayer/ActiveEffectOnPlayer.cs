namespace SpaceCraft
{
    // Stores the current effect on the player and duration left for this effect to trigger
    // Non monobehaviour class
    public class ActiveEffectOnPlayer
    {
        /// <summary>
        /// The asset is shared between active effects. Only durationLeft belongs to this instance.
        /// </summary>
        public EffectOnPlayer effectOnPlayer;
        public int durationLeft;

        public ActiveEffectOnPlayer(EffectOnPlayer _effectOnPlayer)
        {
            effectOnPlayer = _effectOnPlayer;
            // The countdown starts from the asset's duration in seconds. The int is copied, so
            // later edits to the asset don't change running effects.
            durationLeft = _effectOnPlayer.GetEffectDuration();
        }

        //Gets the active effect
        public EffectOnPlayer GetActiveEffect()
        {
            return effectOnPlayer;
        }

        //Gets the duration
        public int GetDurationLeft()
        {
            return durationLeft;
        }

        //Sets the duration
        public void SetDurationLeft(int _durationLeft)
        {
            durationLeft = _durationLeft;
        }
    }
}
