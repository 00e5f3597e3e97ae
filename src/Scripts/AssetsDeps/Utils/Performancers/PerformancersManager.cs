/*
 * Keeps a registry of Performancers and calls each one's CheckPerformancerConditions every 2.3
 * seconds once the local player has started. The player controller is handed over through the
 * first registered Performancer, which sets the static field they all share.
 * ForceCheckAllPerformancers runs the same pass immediately, fetching the player first if needed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft {
public class PerformancersManager : MonoBehaviour
{
    List<Performancer> allPerformancers = new List<Performancer>();

    float checkEvery = 2.3f;
    private PlayerMainController playerMainController;

    private void Start()
    {
        Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
        {
            playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            // The periodic loop only begins after the local player exists, so the first pass comes
            // 2.3 seconds later.
            StartCoroutine(CheckAllPerformancerCoroutine(checkEvery));
        });
    }

    IEnumerator CheckAllPerformancerCoroutine(float timeRepeat)
    {
        while (true)
        {
            yield return new WaitForSeconds(timeRepeat);
            CheckAllPerformancers();
        }
    }

    void CheckAllPerformancers()
    {
        // Skipped until the player controller is known.
        if (playerMainController == null)
            return;

        // One call is enough because the field set is static on Performancer.
        if (allPerformancers.Count > 0)
            allPerformancers[0].SetPlayerMainController(playerMainController);

        foreach (Performancer performancer in allPerformancers)
        {
            performancer.CheckPerformancerConditions();    
        }
    }

    public void RegisterPerformancer(Performancer performancer)
    {
        // The Contains check stops an object that is disabled and re-enabled from being checked
        // twice per pass.
        if (!allPerformancers.Contains(performancer))
            allPerformancers.Add(performancer);
    }

    public void RemovePerformancer(Performancer performancer)
    {
        allPerformancers.Remove(performancer);
    }

    public void ForceCheckAllPerformancers()
    {
        // Lets a forced check work before the local-player callback has run.
        if (playerMainController == null)
            playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();

        CheckAllPerformancers();
    }
}
}
