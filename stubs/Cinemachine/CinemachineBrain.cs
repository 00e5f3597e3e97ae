// Stand-in for Cinemachine.CinemachineBrain (Cinemachine 2): sits on the camera and is turned on or off by the game.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
    }
}
