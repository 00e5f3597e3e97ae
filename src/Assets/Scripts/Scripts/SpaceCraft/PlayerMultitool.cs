/*
 * Keeps an ordered list of unlocked multitool states and an index into it. Scroll input cycles
 * through the list with a 0.15 second debounce, and the selected state is pushed to the
 * MultiToolScreen. Start also serves as a lazy initializer, guarded by multiToolScreen being null,
 * so the public methods call it first and work even before Unity runs Start; it seeds the list
 * with MultiToolState.Null. The light is tracked as an on flag plus a chip tier, and SetLight
 * applies them to the light object, shared player data and screen, forcing the light off when it
 * is not allowed.
 */
using System.Collections.Generic;
using UnityEngine;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class PlayerMultitool : MonoBehaviour
    {
        private MultiToolScreen multiToolScreen;
        private MultiToolMine multiToolMine;
        private MultiToolLight multiToolLight;
        /// <summary>
        /// No duplicates are kept, because additions check Contains first; the order of additions
        /// is the scroll order.
        /// </summary>
        private List<MultiToolState> enabledStates = new List<MultiToolState>();
        private int currentStateIndex = 0;

        private float timePreviousTime;
        /// <summary>
        /// Minimum number of seconds between two accepted tool-scroll inputs.
        /// </summary>
        private float securityTime = 0.15f;

        private GameSettingsHandler gameSettingsHandler;
        private PlayerCanAct playerCanAct;

        bool canUseLight;
        int lightTier = 1;
        bool lightIsOn;

        void Start()
        {
            // Makes repeated calls cheap and idempotent, since the other methods call Start before
            // touching the components.
            if(multiToolScreen == null)
            {
                multiToolScreen = GetComponentInChildren<MultiToolScreen>();
                multiToolMine = GetComponentInChildren<MultiToolMine>();
                multiToolLight = GetComponentInChildren<MultiToolLight>();
                gameSettingsHandler = Managers.GetManager<GameSettingsHandler>();
                playerCanAct = GetComponent<PlayerCanAct>();
                AddEnabledState(MultiToolState.Null);
                SetState(MultiToolState.Null);
                timePreviousTime = Time.time;
            }
        }

        public void AddEnabledState(MultiToolState _multiToolState)
        {
            Start();
            if(!enabledStates.Contains(_multiToolState))
            {enabledStates.Add(_multiToolState);}
            multiToolScreen.ShowOrHideArrows(enabledStates.Count);
        }

        public void RemoveEnabledState(MultiToolState _multiToolState)
        {
            Start();
            if(enabledStates.Contains(_multiToolState))
            {enabledStates.Remove(_multiToolState);}
            // The index returns to the first entry after any removal, so it cannot point past the
            // shortened list.
            currentStateIndex = 0;

            multiToolScreen.SetState(enabledStates[currentStateIndex]);
            multiToolScreen.ShowOrHideArrows(enabledStates.Count);
            PopulateState(enabledStates[currentStateIndex]);
        }

        public bool HasEnabledState(MultiToolState _multiToolState)
        {
            return enabledStates.Contains(_multiToolState);
        }

        public void InputOnRotateObject(Vector2 rotate)
        {
            if(!playerCanAct.GetCanMove())
                {return;}
            // Scrolling is left to the builder while a ghost exists, so it does not also switch
            // tools.
            if(GetComponent<PlayerBuilder>().GetIsGhostExisting())
            {return;}

            if(Time.time < timePreviousTime+securityTime)
            {return;}

            timePreviousTime = Time.time;
            
            // Scrolling up moves back and scrolling down moves forward, both wrapping around; with
            // three states at index 0, scrolling up selects index 2.
            if(rotate.y > 0)
            {
                currentStateIndex = currentStateIndex > 0 ? currentStateIndex - 1 : enabledStates.Count-1;
                
            }
            else
            {
                currentStateIndex = currentStateIndex >= enabledStates.Count-1 ? 0 : currentStateIndex + 1;
            }

            GetComponent<PlayerAudio>().PlayChangeTool();
            
            MultiToolState desiredState = enabledStates[currentStateIndex];
            PopulateState(desiredState);
        }

        public void SetState(MultiToolState _state)
        {
            // States that are not enabled are ignored, and the current index is kept.
            if(enabledStates.Contains(_state))
            {
                currentStateIndex = enabledStates.IndexOf(_state);
                PopulateState(enabledStates[currentStateIndex]);
            }
        }

        public MultiToolState GetState()
        {
            Start();
            return enabledStates[currentStateIndex];
        }

        void PopulateState(MultiToolState _state)
        {
            multiToolScreen.SetState(_state);
        }

        public MultiToolMine GetMultiToolMine()
        {
            Start();
            return multiToolMine;
        }

        public void SetCanUseLight(bool _canUseLight, int _lightTier)
        {
            canUseLight = _canUseLight; lightTier =_lightTier;
            // Losing the light chip switches the light off at once, including its audio, screen
            // and shared-data updates.
            if(!canUseLight)
            {
                lightIsOn = false;
                SetLight();
            }
        }

        public void ToggleLight()
        {
            // The flag is flipped without a check; SetLight then forces it back off if the light
            // is not allowed.
            lightIsOn = !lightIsOn;
            SetLight();
        }

        public void SwitchOffLight()
        {
            if(lightIsOn)
            {
                lightIsOn = false;
                SetLight();
            }
        }

        public void SetLight()
        {
            // The light is allowed either by the chip or by the game setting; a warning is shown
            // only when the player tried to turn it on.
            if(!canUseLight && !gameSettingsHandler.GetCurrentGameSettings().GetCanAlwaysUseLight())
            {
                if(lightIsOn)
                {
                    Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_warn_no_light_chip", 2f, "", "");
                }
                lightIsOn = false;
            }

            GetComponent<PlayerAudio>().PlayChangeTool();
            multiToolLight.SetLightStatus(lightIsOn, lightTier);
            // Also records the state in PlayersDataManager, so the light status and tier are
            // stored beyond this component.
            PlayersDataManager.Instance.SetLightStatus(lightIsOn, lightTier);
            multiToolScreen.ShowLight(lightIsOn);
        }

        public MultiToolLight GetMultiToolLight()
        {
            return multiToolLight;
        }
    }
}
