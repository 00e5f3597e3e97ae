// Stand-in for Cinemachine.CinemachineFreeLook (Cinemachine 2): the third-person orbit camera; holds its settings.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// A free-look camera rig: a lens, three orbits (top, middle, bottom) and two axes the player turns.
    /// No screen is drawn here, so it only holds these values for the game to read and change.
    /// </summary>
    public class CinemachineFreeLook : MonoBehaviour
    {
        public struct Orbit
        {
            public float m_Height;
            public float m_Radius;

            public Orbit(float h, float r)
            {
                m_Height = h;
                m_Radius = r;
            }
        }

        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };

        public AxisState m_XAxis;

        public AxisState m_YAxis = new AxisState { Value = 0.5f };

        public Orbit[] m_Orbits = new Orbit[]
        {
            new Orbit(4.5f, 1.75f),
            new Orbit(2.5f, 3f),
            new Orbit(0.4f, 1.3f)
        };
    }
}
