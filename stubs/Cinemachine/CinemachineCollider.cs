// Stand-in for Cinemachine.CinemachineCollider (Cinemachine 2): camera obstacle avoidance, turned on or off by the game.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineCollider : MonoBehaviour
    {
    }
}
