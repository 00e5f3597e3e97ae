// Stand-in for UnityEngine.Rendering.VolumeProfile (Unity URP core): a list of volume components, found by type.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            T component = ScriptableObject.CreateInstance<T>();
            component.SetAllOverridesTo(overrides);
            // A second component of one type is added here, where Unity throws.
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent candidate in components)
            {
                T typed = candidate as T;
                if (typed != null)
                {
                    component = typed;
                    return true;
                }
            }
            component = null;
            return false;
        }
    }
}
