using UnityEngine;

namespace SpaceCraft
{
    // This component is used to hide the mesh renderer on start.
    public class HideMeshRendererOnStart : MonoBehaviour
    {
        void Start()
        {
            // Removes the components rather than disabling them; Destroy takes effect at the end
            // of the frame.
            Destroy(GetComponent<MeshFilter>());
            Destroy(GetComponent<MeshRenderer>());
        }
    }
}
