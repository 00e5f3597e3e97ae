using UnityEngine;

namespace SpaceCraft
{
    /*
     * This component can be added on children objects to avoid the material hover
     */
    public class ActionnableDoNotHover : MonoBehaviour
    {
        
    }
    
}
