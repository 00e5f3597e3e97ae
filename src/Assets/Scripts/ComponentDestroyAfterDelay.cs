using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    // Removes a component after a delay (e.g. the rigidbody of a debris, which then stays where it fell), then itself.
    public class ComponentDestroyAfterDelay : MonoBehaviour
    {
        public void DestroyAfterDelay(int seconds, Component component)
        {
            StopAllCoroutines();
            StartCoroutine(DestroyDelayed(seconds, component));
        }

        private IEnumerator DestroyDelayed(int seconds, Component component)
        {
            yield return new WaitForSeconds(seconds);
            if (component != null)
            {
                Destroy(component);
            }
            Destroy(this);
        }
    }
}
