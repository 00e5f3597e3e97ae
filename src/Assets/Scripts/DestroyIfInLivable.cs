using UnityEngine;

namespace SpaceCraft
{
    // Destroys its object (a debris) when it enters a livable zone, so that nothing falls inside the player's bases.
    public class DestroyIfInLivable : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            HomemadeTag homemadeTag = other.GetComponent<HomemadeTag>();
            if (homemadeTag != null && homemadeTag.GetHomemadeTag() == DataConfig.HomemadeTag.IsInsideLivable)
            {
                Destroy(gameObject);
            }
        }
    }
}
