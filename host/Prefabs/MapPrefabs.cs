using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The map's markers: a player's (PlayersDataManager places one a remote player, high above it, turned to face the map
    // camera through its first child, with the player's name as its text) and a place's (MapDisplayerHandler's, an icon).
    public static class MapPrefabs
    {
        public static GameObject Marker()
        {
            return Objects.CreatePrefab("MapMarker", root =>
            {
                root.AddComponent<RectTransform>();
                root.AddComponent<MapMarker>().iconContainer = Ui.Image("Icon", root);
            });
        }

        public static GameObject PlayerMarker()
        {
            return Objects.CreatePrefab("PlayerMapMarker", root =>
            {
                GameObject icon = new GameObject("Icon");
                icon.transform.SetParent(root.transform, false);
                Ui.Text("Name", icon);
            });
        }
    }
}
