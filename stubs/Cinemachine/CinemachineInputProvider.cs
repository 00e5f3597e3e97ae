// Stand-in for Cinemachine.CinemachineInputProvider (Cinemachine 2): the look action feeding a rig; turned on or off by the game.
using UnityEngine;
using UnityEngine.InputSystem;

namespace Cinemachine
{
    public class CinemachineInputProvider : MonoBehaviour
    {
        /// <summary>The input action read for the rig's X and Y axes.</summary>
        public InputActionReference XYAxis;
    }
}
