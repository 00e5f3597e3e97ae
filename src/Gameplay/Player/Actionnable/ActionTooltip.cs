/*
 * Shows a world-space icon at the centre of this object's collider while hovered, and hides it on
 * hover-out or destruction. The player and the icon displayer are static and shared by all
 * tooltips, filled once the local player has started.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ActionTooltip : Actionnable
    {
        private static PlayerMainController playerSource;
        public Sprite icon;

        private static IconWorldDisplayer iconWorldDisplayer;

        public override void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                // Every tooltip registers this callback, but only the first assigns; later ones
                // keep the existing references.
                playerSource = playerSource == null ? Managers.GetManager<PlayersManager>().GetActivePlayerController() : playerSource;
                iconWorldDisplayer = iconWorldDisplayer == null ? Managers.GetManager<DisplayersHandler>().GetIconWorldDisplayer() : iconWorldDisplayer;
            });
        }

        public override void OnHover()
        {
            // Until that callback has run, hovering shows nothing. A Collider is required on this
            // same object.
            if(iconWorldDisplayer != null && playerSource != null)
            {
                iconWorldDisplayer.ShowIcon(gameObject.GetComponent<Collider>().bounds.center, playerSource.gameObject, icon);
            }
            base.OnHover();

        }

        public override void OnHoverOut()
        {
            if (iconWorldDisplayer != null)
            {
                iconWorldDisplayer.Hide();
            }
            base.OnHoverOut();
        }


        private void OnDestroy()
        {
            if (iconWorldDisplayer != null)
            {
                iconWorldDisplayer.Hide();
            }
        }
    }
}
