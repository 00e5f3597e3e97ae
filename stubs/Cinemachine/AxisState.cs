// Stand-in for Cinemachine.AxisState (Cinemachine 2): one input axis of a camera rig (its current value).
namespace Cinemachine
{
    public struct AxisState
    {
        public float Value;
    }
}
