using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    // An animal's behaviour, run by the server: it waits a while, then walks to a random spot around the place
    // where it appeared, and again. Its state is shared so that every client animates it the same.
    public class AIAnimalStateController : NetworkBehaviour
    {
        public enum State : byte
        {
            Idle,
            Walking
        }

        [SerializeField] private float _wanderRadius = 10f;
        [SerializeField] private float _walkSpeed = 1.5f;
        [SerializeField] private float _minIdleTime = 3f;
        [SerializeField] private float _maxIdleTime = 10f;
        [SerializeField] private Animator _animator;

        private readonly NetworkVariable<State> _state = new NetworkVariable<State>();
        private readonly NetworkVariable<float> _hungerDecreaseSpeed = new NetworkVariable<float>();
        private Vector3 _homePosition;
        private Vector3 _destination;
        private float _idleUntil;

        private void Awake()
        {
            _homePosition = transform.position;
            _destination = _homePosition;
            _state.OnValueChanged += (previous, current) =>
            {
                if (_animator != null)
                {
                    _animator.SetBool("Walking", current == State.Walking);
                }
            };
        }

        public void SetHungerDecreaseSpeed(float hungerDecreaseSpeed)
        {
            _hungerDecreaseSpeed.Value = hungerDecreaseSpeed;
        }

        public float GetHungerDecreaseSpeed()
        {
            return _hungerDecreaseSpeed.Value;
        }

        // Puts the animal at once on a random spot around the place where it appeared.
        public void MoveToRandomPosition()
        {
            transform.position = GetRandomPositionAroundHome();
            _destination = transform.position;
        }

        private void Update()
        {
            if (!IsServer)
            {
                return;
            }

            if (_state.Value == State.Idle)
            {
                if (Time.time >= _idleUntil)
                {
                    _destination = GetRandomPositionAroundHome();
                    _state.Value = State.Walking;
                }
                return;
            }

            Vector3 toDestination = _destination - transform.position;
            float step = _walkSpeed * Time.deltaTime;
            if (toDestination.magnitude <= step)
            {
                transform.position = _destination;
                _idleUntil = Time.time + Random.Range(_minIdleTime, _maxIdleTime);
                _state.Value = State.Idle;
                return;
            }

            transform.position += toDestination.normalized * step;
            Vector3 flatDirection = new Vector3(toDestination.x, 0f, toDestination.z);
            if (flatDirection.sqrMagnitude > 0.0001f)
            {
                transform.rotation = Quaternion.LookRotation(flatDirection, Vector3.up);
            }
        }

        // A random spot within the wander radius, set on the ground below it when there is one (not on an animal).
        private Vector3 GetRandomPositionAroundHome()
        {
            Vector2 offset = Random.insideUnitCircle * _wanderRadius;
            Vector3 position = new Vector3(_homePosition.x + offset.x, _homePosition.y, _homePosition.z + offset.y);
            Ray ray = new Ray(position + Vector3.up * 10f, Vector3.up * -1f);
            float groundDistance = float.PositiveInfinity;
            foreach (RaycastHit hit in Physics.RaycastAll(ray, 30f, ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater)))
            {
                if (hit.distance < groundDistance && hit.collider.GetComponentInParent<AIAnimalStateController>() == null)
                {
                    groundDistance = hit.distance;
                    position.y = hit.point.y;
                }
            }
            return position;
        }
    }
}
