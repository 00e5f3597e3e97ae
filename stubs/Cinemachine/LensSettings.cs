// Stand-in for Cinemachine.LensSettings (Cinemachine 2): a virtual camera's lens.
namespace Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;
    }
}
