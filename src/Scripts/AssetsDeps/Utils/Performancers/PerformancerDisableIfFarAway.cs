/*
 * Deactivates its own GameObject while the active player is farther than
 * disableIfPlayerIsFarerThan and activates it otherwise. The GlobalCoroutineUpdater base drives
 * the hooks: the player controller and its sampled position are static and shared by every
 * instance. Each instance rechecks only after the player position changes.
 */
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft {
public class PerformancerDisableIfFarAway : GlobalCoroutineUpdater<PerformancerDisableIfFarAway, PerformancersManager>
{
    public float disableIfPlayerIsFarerThan = 50f;
    protected static PlayerMainController _playerMainController;
    private static Vector3 _playerPosition;
    Vector3 _previousPosition;

    protected override void StartImpl()
    {
        _numUpdatesPerFrame = 50;
    }

    protected override bool IsUpdateReady()
    {
        if (_playerMainController == null)
            _playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();

        return _playerMainController != null;
    }

    protected override void PreUpdateComponents()
    {
        if (_playerMainController != null)
            _playerPosition = _playerMainController.gameObject.transform.position;
    }

    protected override void UpdateComponent()
    {
        // Skips when the shared player position equals the one this instance last checked.
        if (_previousPosition == _playerPosition)
            return;

        // Example with the default 50: at 60 units the object is deactivated, at 50 or less it is
        // active.
        bool currentState = Vector3.Distance(_playerPosition, transform.position) > disableIfPlayerIsFarerThan;
        gameObject.SetActive(!currentState);

        _previousPosition = _playerPosition;
    }
}
}
