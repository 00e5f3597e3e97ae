// Stand-in for Cinemachine.CinemachineImpulseSource (Cinemachine 2): camera shake source; no screen, so an impulse moves nothing.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineImpulseSource : MonoBehaviour
    {
        /// <summary>
        /// Sends a shake to the cameras listening. There is no screen to shake here, so nothing moves.
        /// </summary>
        public void GenerateImpulse()
        {
        }
    }
}
