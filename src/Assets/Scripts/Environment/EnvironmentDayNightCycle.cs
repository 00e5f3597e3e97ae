/*
 * Runs the day/night cycle on the server and shares it through a network variable from 0 to 100,
 * where 0 is full day. It holds full day for fullDayStayTime minutes, then rises and falls back to
 * 0.
 */
using System.Collections;
using UnityEngine;
using Unity.Netcode;


namespace SpaceCraft
{
    public class EnvironmentDayNightCycle : NetworkBehaviour
    {
        NetworkVariable<float> _dayNightLerpValue = new NetworkVariable<float>();
        /// <summary>
        /// Starting at -99 lets the first cycle begin once Time.time passes fullDayStayTime*60 - 99
        /// seconds.
        /// </summary>
        float _fullPhaseTimeReached = -99;

        [Tooltip("Time in minutes that is garanted to be fully day")]
        public float fullDayStayTime;
        [Range(.01f, 50)]
        public float nightFallSpeed;
        float _pongValue;
        float _previousLerpValue;
        [SerializeField] float _updateCoroutineTime = .5f;

        public override void OnNetworkSpawn()
        {
            if (IsServer)
            {
                StartCoroutine(SetDayNightLerpValue(_updateCoroutineTime));
            }
        }

        IEnumerator SetDayNightLerpValue(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                if (Time.time > _fullPhaseTimeReached + fullDayStayTime * 60)
                {
                    // Example: nightFallSpeed 2 with a 0.5 s tick climbs from 0 to 100 in 50 ticks
                    // and comes back down in 50 more.
                    _pongValue += nightFallSpeed;
                    _previousLerpValue = _dayNightLerpValue.Value;
                    _dayNightLerpValue.Value = Mathf.PingPong(_pongValue, 100);
                    // A value below 1 while falling ends a cycle: it snaps to 0 and restarts the
                    // full-day timer.
                    if (_dayNightLerpValue.Value < 1 && _previousLerpValue > _dayNightLerpValue.Value)
                    {
                        _fullPhaseTimeReached = Time.time;
                        _pongValue = 0;
                        _dayNightLerpValue.Value = 0;
                    }
                }
                yield return wait;
            }
        }

        public float GetDayNightLerpValue()
        {
            return _dayNightLerpValue.Value;
        }
    }
}
