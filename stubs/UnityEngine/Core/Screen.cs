// Stand-in for UnityEngine.Screen (Unity engine): there is no screen; the size is the one the host sets (StandIn.Engine).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => Engine.ScreenWidth;

        public static int height => Engine.ScreenHeight;
    }
}
