// Stand-in for UnityEngine.Rendering.VolumeComponent (Unity URP core): a post-processing effect made of parameters.
using System.Reflection;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
        // Sets overrideState on every parameter field of the component.
        internal void SetAllOverridesTo(bool state)
        {
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                VolumeParameter parameter = field.GetValue(this) as VolumeParameter;
                if (parameter != null)
                {
                    parameter.overrideState = state;
                }
            }
        }
    }
}
