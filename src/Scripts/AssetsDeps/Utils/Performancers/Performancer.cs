/*
 * Base for components that the PerformancersManager checks periodically. Enabling registers the
 * instance and destroying removes it; disabling alone leaves it registered. The player controller
 * is a static field shared by every Performancer, so setting it through any instance sets it for
 * all.
 */
using UnityEngine;

namespace SpaceCraft {
public class Performancer : MonoBehaviour
{
    protected static PlayerMainController playerMainController;

    private void OnEnable()
    {
        Managers.GetManager<PerformancersManager>().RegisterPerformancer(this);
    }

    public void SetPlayerMainController(PlayerMainController _playerMainController)
    {
        playerMainController = _playerMainController;
    }

    /// <summary>
    /// Subclasses override this with their periodic check; the base does nothing.
    /// </summary>
    public virtual void CheckPerformancerConditions() {}

    private void OnDestroy()
    {
        PerformancersManager performancersManager = Managers.GetManager<PerformancersManager>();
        if (performancersManager != null)
        {
            performancersManager.RemovePerformancer(this);
        }
    }

}
}
