/*
 * Base for placement rules on construction ghosts: subclasses set isConstraintRespected, and
 * GetIsRespected reports it. At Start the component removes itself from any object without a
 * ConstructibleGhost.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class BuildConstraint : MonoBehaviour
    {
#pragma warning disable 0108
        protected bool isConstraintRespected = true;

        protected void Start()
        {
            if (GetComponent<ConstructibleGhost>() == null)
            {
                Destroy(this);
            }
        }
        public bool GetIsRespected()
        {
            return isConstraintRespected;
        }
    }
}
