// Stand-in for UnityEngine.Rendering.Universal.UniversalAdditionalLightData (Unity URP): a light's URP-only settings; none are read here.
namespace UnityEngine.Rendering.Universal
{
    public class UniversalAdditionalLightData : MonoBehaviour
    {
    }
}
