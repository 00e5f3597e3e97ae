// Stand-in for EVP.VehicleAudio (Edy's Vehicle Physics): the vehicle's sounds; no audio here, turned on or off by the game.
using UnityEngine;

namespace EVP
{
    public class VehicleAudio : MonoBehaviour
    {
    }
}
