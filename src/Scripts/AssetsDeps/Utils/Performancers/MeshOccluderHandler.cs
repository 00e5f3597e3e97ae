/*
 * Spreads occlusion checks across frames by sweeping a list of registered MeshOccluders with a
 * cursor. Each frame processes about a fifteenth of the list, times a multiplier that
 * SpeedUpProcess raises and the end of a sweep resets to 1. While isWorking, each occluder runs
 * its linecast test; otherwise renderers are shown. A new sweep starts only once the player has
 * moved distanceBeforeCheck since the last sweep began. Additions, removals and null entries all
 * keep the cursor pointing at the next unprocessed occluder.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft {
public class MeshOccluderHandler : MonoBehaviour
{
    [Tooltip("The number of objects handled per frame will be this variable divided by the number of objects to occlude. The more mesh to occlude, the more objects will be handled per frame")]
    public int objectsPerFrameRatio = 15;
    public bool isWorking;
    /// <summary>
    /// Occluders with fewer enabled renderers than this are never registered.
    /// </summary>
    public int minRenderersToBeRegistered = 10;
    public float distanceBeforeCheck;

    List<MeshOccluder> _meshOccluders = new List<MeshOccluder>();

    //Start updating when more than X MeshOccluders in scene
    int _startOnlyWhenMoreThanXObjects = 100;
    /// <summary>
    /// Cursor into _meshOccluders; 0 marks the start of a sweep.
    /// </summary>
    int _currentIndexOfOccluders;
    //Increase the number of meshes processed each frame when something new is loaded,
    //starts at 1
    int _increaseMultiplierOfRefresh = 1;
    GameObject _playerObject;

    static int _occlusionMask;
    Vector3 _lastCheckedPosition;
    void Start()
    {
        _occlusionMask = LayerMask.GetMask("Occlusion");
    }

    void Update()
    {
        // Nothing runs until more than 100 occluders register; after that the threshold drops to
        // 0, so later removals do not stop the sweeps.
        if (_meshOccluders.Count <= _startOnlyWhenMoreThanXObjects)
            return;
        else
            _startOnlyWhenMoreThanXObjects = 0;

        if (_playerObject == null)
        {
            var pc = Managers.GetManager<PlayersManager>();
            if (pc == null)
                return;
            if (pc.GetActivePlayerController() == null)
                return;

            _playerObject = pc.GetActivePlayerController().gameObject;
        }  

        if (_playerObject == null)
            return;

        var camPos = _playerObject.transform.position;
        
        bool distanceApprox = Vector3.Distance(_lastCheckedPosition, camPos) < distanceBeforeCheck;
        // Waits only when working, between sweeps, and the player is still near where the last
        // sweep began; when not working sweeps continue regardless.
        if (((isWorking && _currentIndexOfOccluders == 0) & distanceApprox))
            return;

        // Example: 150 occluders give 150 / 15 = 10 per frame and a full sweep in 15 frames;
        // multiplier 5 gives 50 per frame and 3 frames.
        int objectsThisFrame = (_meshOccluders.Count / objectsPerFrameRatio) * _increaseMultiplierOfRefresh;
        ProcessSomeRenderers(objectsThisFrame, camPos);
    }

    void ProcessSomeRenderers(int objectsThisFrame, Vector3 position)
    {
        if (_currentIndexOfOccluders >= _meshOccluders.Count)
        {
            _currentIndexOfOccluders = 0;
        }
        if (_meshOccluders.Count == 0)
            return;

        // Records where this sweep began for the movement test in Update.
        if (_currentIndexOfOccluders == 0)
            _lastCheckedPosition = _playerObject.transform.position;

        for (var tempIndex = 0; tempIndex < objectsThisFrame; tempIndex++)
        {
            if (_meshOccluders[_currentIndexOfOccluders] != null)
            {
                if (isWorking)
                    _meshOccluders[_currentIndexOfOccluders].TryToOcclude(position, _occlusionMask);
                else
                    _meshOccluders[_currentIndexOfOccluders].SetRenderersStatus(true);
                _currentIndexOfOccluders++;
            }
            else
            {
                // Removing in place shifts the next entry into this index, so the cursor stays
                // put.
                _meshOccluders.RemoveAt(_currentIndexOfOccluders);                
            }
            if (_currentIndexOfOccluders >= _meshOccluders.Count)
            {
                // End of list ends the sweep and restores the normal rate.
                _increaseMultiplierOfRefresh = 1;// put back to default normal
                _currentIndexOfOccluders = 0;
                return;
            }
        }
    }

    public void AddToMeshOccluders(MeshOccluder meshOcluder, List<MeshRenderer> renderers)
    {
        //Dont add objects with only a few meshrenderers, wont change that much
        if (renderers.Count < minRenderersToBeRegistered)
            return;

        _meshOccluders.Add(meshOcluder);
    }

    public void RemoveFromMeshOccluders(MeshOccluder meshOcluder)
    {
        int meshIndex = _meshOccluders.IndexOf(meshOcluder);
        if (meshIndex < 0)
            return;

        // Removing an entry before the cursor shifts the rest left, so the cursor moves back one
        // to keep pointing at the same next occluder.
        if (meshIndex < _currentIndexOfOccluders)
            _currentIndexOfOccluders--;
        
        _meshOccluders.RemoveAt(meshIndex);
    }

    /// <summary>
    /// Restarts the sweep from the first occluder at multiplier times the normal rate.
    /// </summary>
    public void SpeedUpProcess(int multiplier)
    {
        _increaseMultiplierOfRefresh = multiplier;
        _lastCheckedPosition = Vector3.zero;//Just to force it do the processing immediatelly
        _currentIndexOfOccluders = 0;
    }

    public void ChangeState(bool enabled)
    {
        SpeedUpProcess(5);
        // Five times the rate applies the new state to every occluder quickly.
        isWorking = enabled;
    }
}
}
