/*
 * Picks and launches story events for the current planet and shares which ones have fired.
 * InitStoryEvents takes the planet's automatic and manual event lists and, on the server, starts a
 * loop that periodically tries a random eligible automatic event. Launching runs on the server
 * only: it records the event's id hash in a synced list, posts its message, queues its weather
 * event, notifies registered GameEvents locally and through a client RPC, and unlocks a group.
 * Events cross the network as stable hashes of their ids and are resolved back by searching both
 * lists.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class StoryEventsHandler : NetworkBehaviour
    {
        [Tooltip("Try to launch an event X times per hour")]
        public float eventsTryEveryHour;

        private List<GameEvent> _registeredGameEvent = new ();

        private List<StoryEventData> _availableEvents;
        private List<StoryEventData> _manualEvents;

        private WorldUnitsHandler _worldUnitsHandler;

        /// <summary>
        /// Stable hashes of triggered event ids, synced to clients; repeatable events can appear
        /// more than once.
        /// </summary>
        private NetworkList<int> _triggeredStoryEvents;

        private bool _inited;
        
        private void Awake()
        {
            // Created in Awake so the list exists before the object is network spawned.
            _triggeredStoryEvents = new NetworkList<int>();
        }

        // Start is called before the first frame update
        void Start()
        {
            // A value of zero falls back to two tries per hour, a 1800 second interval; in the
            // editor, 3600 tries per hour gives one second.
            if (eventsTryEveryHour == 0) eventsTryEveryHour = 2;
            if (Application.isEditor) eventsTryEveryHour = 3600; //Tries to launch an event every second in editor
        }

        /// <summary>
        /// Must run before any lookup, since the id and hash searches read both lists; the interval
        /// is 3600 divided by eventsTryEveryHour as it stands at this call.
        /// </summary>
        public void InitStoryEvents(PlanetData planetData)
        {
            _availableEvents = planetData.availableStoryEvents;
            _manualEvents = planetData.manualStoryEvents;

            if (IsServer) StartCoroutine(TryToLaunchAnEvent(3600 / eventsTryEveryHour));
        }

        public override void OnNetworkSpawn()
        {
            Debug.Log("StoryEventsHandler: Network Spawn!");
        }

        private IEnumerator TryToLaunchAnEvent(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                yield return wait;
                TryToLaunchAnEventLogic();
            }
        }

        /// <summary>
        /// Draws random candidates without replacement, dropping each one that fails a check, until
        /// one launches, none remain or 200 draws pass. A candidate must sit between its start and
        /// stop stages, pass its chance roll and be repeatable or not yet fired. It must also have
        /// all prerequisite events fired and all required groups built.
        /// </summary>
        private void TryToLaunchAnEventLogic()
        {
            if (_worldUnitsHandler == null) _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();

            // Nothing is tried until the world units exist; the handler is fetched lazily and
            // rechecked for null on each tick.
            if (_worldUnitsHandler == null || !_worldUnitsHandler.AreUnitsInited())
            {
                return;
            }

            const int maxNumberOfTries = 200;

            List<StoryEventData> remaining = new List<StoryEventData>(_availableEvents);
            
            for (int i = 0; i < maxNumberOfTries; i++)
            {
                if(remaining.Count < 1) //If there is no event left to try
                    break;
                
                int index = Random.Range(0, remaining.Count);
                StoryEventData eventToTry = remaining[index];

                // The chance check rolls 0 to 99 inclusive, so a chance of 30 passes on 31 of the
                // 100 rolls.
                if (_worldUnitsHandler.IsWorldValuesAreBetweenStages(eventToTry.GetStoryEventStartTerraformStage(), eventToTry.GetStoryEventStopTerraformStage()))
                {
                    //We are in the zone
                    if (eventToTry.GetChanceToAppear() >= Random.Range(0, 100))
                    {
                        //Event chose
                        if (eventToTry.CanBeTriggeredMultipleTimes() || !EventHasBeenTriggered(eventToTry))
                        {
                            //Multiple trigger option is okay
                            if (EventsHasBeenTriggered(eventToTry.GetOnlyIfAllHaveTriggered()))
                            {
                                //All prerquisite events have been triggered
                                if (GroupsRequirementsMet(eventToTry.GetOnlyIfGroupsConstructed()))
                                {
                                    //Finally ! we can trigger ! 
                                    LaunchSpecificStoryEventEvent(eventToTry);
                                    // Only one event launches per tick.
                                    return;
                                }
                            }
                        }
                    }
                }
                
                //Something is not fulfilled, we try with a new one.
                remaining.RemoveAt(index);
            }
        }

        public bool GetHasInitedStoryEvent()
        {
            // The server is ready once SetTriggeredEvents has loaded the saved list; a client only
            // needs to be spawned, since the list arrives by sync.
            return (IsServer && _inited) || (!IsServer && IsSpawned);
        }

        /// <summary>
        /// Any client may call this; a hash matching no known event is ignored.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void LaunchSpecificStoryEventEventServerRpc(int eventHash)
        {
            //Another player trying
            var storyEvent = GetStoryEventDataViaHash(eventHash);
            if(storyEvent != null)
                LaunchSpecificStoryEventEvent(storyEvent);
        }
        
        /// <summary>
        /// On a client this only forwards the id hash to the server, which resolves it and runs
        /// this method there.
        /// </summary>
        public void LaunchSpecificStoryEventEvent(StoryEventData storyEventData)
        {
            int storyEventHash = storyEventData.id.GetStableHashCode();

            if (!IsServer)
            {
                //Ask server to do the logic
                LaunchSpecificStoryEventEventServerRpc(storyEventHash);
            }
            else
            {
                // A once-only event already in the list stops here; repeatable events are appended
                // again each time.
                if (!storyEventData.CanBeTriggeredMultipleTimes() && _triggeredStoryEvents.Contains(storyEventHash))
                    return;

                _triggeredStoryEvents.Add(storyEventHash);
                
                if (Application.isEditor) Debug.Log("Launch Story Event : " + storyEventData.id);

                var message = storyEventData.GetStoryEventMessageDataStart();
                var manager = Managers.GetManager<MessagesHandler>();
                if (message != null)
                    manager.AddNewReceivedMessage(message, true);

                var meteoEvent = storyEventData.GetStoryMeteoEvent();
                var meteoHandler = Managers.GetManager<MeteoHandler>();
                if (meteoEvent != null)
                    meteoHandler.QueueMeteoEvent(meteoEvent);

                // Server-side listeners are called here because the client RPC skips the server.
                foreach (var item in _registeredGameEvent)
                {
                    item.AnEventHasBeenTriggered(storyEventData);
                }

                //Telling Event of all instances
                AnEventHasBeenTriggeredClientRpc(storyEventData.id.GetStableHashCode());

                if (storyEventData.GetUnlockGroupOnReceive() != null)
                {
                    UnlockedGroupsHandler.Instance.UnlockGroupGlobally(GroupsHandler.GetGroupViaId(storyEventData.GetUnlockGroupOnReceive().id), false, true);
                }
            }            
        }

        [ClientRpc]
        private void AnEventHasBeenTriggeredClientRpc(int eventDataHash)
        {
            // The server has already notified its listeners, and a client whose lists are not set
            // yet cannot resolve the hash, so both skip.
            if(!IsServer && _availableEvents is not null)
            {
                var storyEventData = GetStoryEventDataViaHash(eventDataHash);
                foreach (var item in _registeredGameEvent)
                {
                    item.AnEventHasBeenTriggered(storyEventData);
                }
            }
        }

        /// <summary>
        /// Registering twice has no effect, and removing an unregistered event is also a no-op.
        /// </summary>
        public void RegisterGameEvent(GameEvent gameEvent)
        {
            if(!_registeredGameEvent.Contains(gameEvent))
                _registeredGameEvent.Add(gameEvent);
        }
        
        public void UnRegisterGameEvent(GameEvent gameEvent)
        {
            if (_registeredGameEvent.Contains(gameEvent))
                _registeredGameEvent.Remove(gameEvent);
        }
        
        /// <summary>
        /// Appends the saved events' hashes to the synced list and marks the handler as inited for
        /// GetHasInitedStoryEvent.
        /// </summary>
        public void SetTriggeredEvents(List<StoryEventData> triggeredEvents)
        {
            foreach (var @event in triggeredEvents)
            {
                _triggeredStoryEvents.Add(@event.id.GetStableHashCode());
            }

            _inited = true;
        }
        
        /// <summary>
        /// Maps each stored hash back to its event; a hash found in neither list yields a null
        /// entry, and repeated hashes yield repeated entries.
        /// </summary>
        public List<StoryEventData> GetTriggeredStoryEvents()
        {
            var listEvents = new List<StoryEventData>();
            foreach (var item in _triggeredStoryEvents)
            {
                listEvents.Add(GetStoryEventDataViaHash(item));
            }

            return listEvents;
        }

        /// <summary>
        /// Automatic events are searched before manual ones, and the first id match wins.
        /// </summary>
        public StoryEventData GetStoryEventDataViaId(string id)
        {
            foreach (var storyEventData in _availableEvents)
            {
                if (storyEventData.id == id)
                    return storyEventData;
            }

            foreach (var storyEventData in _manualEvents)
            {
                if (storyEventData.id == id)
                    return storyEventData;
            }

            return null;
        }
        
        /// <summary>
        /// Uses the same search order as the id lookup but compares stable hashes; returns null
        /// when nothing matches.
        /// </summary>
        public StoryEventData GetStoryEventDataViaHash(int hash)
        {
            foreach (var storyEventData in _availableEvents)
            {
                if (storyEventData.id.GetStableHashCode() == hash)
                    return storyEventData;
            }
            
            foreach (var storyEventData in _manualEvents)
            {
                if (storyEventData.id.GetStableHashCode() == hash)
                    return storyEventData;
            }

            return null;
        }
        
        /// <summary>
        /// An empty prerequisite list counts as satisfied.
        /// </summary>
        private bool EventsHasBeenTriggered(List<StoryEventData> storyEventsData)
        {
            foreach (var storyEventData in storyEventsData)
            {
                if (!EventHasBeenTriggered(storyEventData))
                    return false;
            }

            return true;
        }
        
        /// <summary>
        /// Returns false until the synced list exists; otherwise it scans linearly, comparing each
        /// stored hash with this event's id hash.
        /// </summary>
        public bool EventHasBeenTriggered(StoryEventData storyEventData)
        {
            if (_triggeredStoryEvents is not null)
            {
                foreach (var storyHash in _triggeredStoryEvents)
                {
                    if (storyHash == storyEventData.id.GetStableHashCode())
                        return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Every required group must be built in the world; an empty list passes.
        /// </summary>
        private bool GroupsRequirementsMet(List<GroupDataConstructible> groupsConstructibleRequired)
        {
            foreach (var group in groupsConstructibleRequired)
            {
                if (!WorldObjectsHandler.Instance.HasConstructedGroup(group))
                    return false;
            }

            return true;
        }
    }
}
