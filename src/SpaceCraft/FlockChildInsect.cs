/*
 * Flies an insect inside the flock controller's area bounds. Inside the bounds it wanders with
 * random heading nudges. Once it leaves them it steers back toward a random target point. It may
 * also land on a surface found by a short downward raycast and later take off again. Start
 * randomizes speed and animation speed for each instance. The controller's frame-skip value
 * throttles updates, and movement is scaled by the frames skipped. Without a controller, the
 * insect only shows its fly animation frozen at displayAnimNormalizedTime.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class FlockChildInsect : FlockChild
    {
        public float speed;
        public float rotationSpeed = 1f;
        public string animIdle = "Idle";
        public string animFly = "Fly";
        [Tooltip("If more than X frames are skipped, stop the animation")]
        public int stopAnimationAfterFrameSkipped = 1;
        public bool shouldLand = true;
        public float displayAnimNormalizedTime;
        private bool _isTurning;
        private bool _isOnFloor;
        private bool _wasTurning;
        private Vector3 _targetInCollider;
        /// <summary>
        /// Static, so all insects share one mask, and each Start assigns it again.
        /// </summary>
        private static LayerMask _ignoredLayerMasks;
        private Animation _animations;
        private float _animationSpeed;

        private void Start()
        {
            // Destroy in base.Start is deferred to the end of the frame, so the branch below still
            // runs without a controller.
            base.Start();
            if (flockController == null)
            {
                var a = GetComponentInChildren<Animation>();
                if (a == null) return;
                a[animFly].speed = 0;
                a[animFly].normalizedTime = displayAnimNormalizedTime;
                a.Play(animFly);
                return;
            }

            _targetInCollider = BoundsHelper.RandomPointInBounds(flockController.GetAreaBounds());
            _ignoredLayerMasks = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);

            var speedOffset = Random.Range(0, 33f);
            // Speed shifts by up to 33% either way. For example, speed 2 with an offset of 10
            // becomes 2.2 or 1.8.
            speed += Random.Range(0, 1f) >= 0.5f ? speed * speedOffset / 100 : speed * speedOffset / 100 * -1;
            _animations = GetComponentInChildren<Animation>();
            // Animation speed is taken before the controller multipliers are applied, so those
            // multipliers change movement but not playback.
            _animationSpeed = speed * 2;
            SetAnimationSpeed();
            speed *= flockController.GetSpeedMultiplier();
            rotationSpeed *= flockController.GetRotationSpeedMultiplier();
            SetInitialValues();
        }

        private void OnEnable()
        {
            SetAnimationSpeed();
        }

        private void Update()
        {
            UpdatePosition();
        }

        private void SetInitialValues()
        {
            transform.rotation = Random.rotation;
            if (_animations != null)
            {
                _animations.Play(animFly);
            }
        }

        private void SetAnimationSpeed()
        {
            if (_animations != null)
            {
                _animations[animFly].speed = _animationSpeed;
                if (shouldLand)
                {
                    _animations[animIdle].speed = _animationSpeed;
                }
            }
        }
        public void UpdatePosition()
        {
            // While the controller pauses updates, the insect stays still and its Animation
            // component is disabled.
            if (flockController == null || !flockController.GetShoudUpdateFlockChildren())
            {
                if (_animations != null)
                {
                    _animations.enabled = false;
                }

                return;
            }

            // With GetFramesToSkip at 2, framesSkipped is 3: the insect updates on every third
            // frame and moves three frames' worth of distance each time.
            var framesSkipped = flockController.GetFramesToSkip() + 1;
            if (_animations != null)
            {
                _animations.enabled = (framesSkipped <= stopAnimationAfterFrameSkipped);
            }

            if (Time.frameCount % framesSkipped != 0) return;
            // Being outside the bounds switches to turning, which steers toward _targetInCollider
            // at six times the rotation speed.
            _isTurning = !flockController.GetAreaBounds().Contains(transform.position);
            var rotationSpeedToUse = _isTurning ? rotationSpeed * 6 : rotationSpeed;
            // A new target is chosen only on re-entering the bounds, so the insect keeps heading
            // for one point while it is outside.
            if (_isTurning == false && _wasTurning)
            {
                _targetInCollider = BoundsHelper.RandomPointInBounds(flockController.GetAreaBounds());
            }

            _wasTurning = _isTurning;

            // Landing is tried only when no frames are skipped, on 10% of updates, and only onto a
            // surface within 0.25 units below.
            if (shouldLand && _isOnFloor == false && framesSkipped == 1 && RandomPercentChance(10))
            {
                var t = gameObject.transform;
                var pos = t.position;
                var downwards = Vector3.up * -1;
                var ray = new Ray(pos, downwards);

                if (Physics.Raycast(ray, out var hit, 0.25f, _ignoredLayerMasks))
                {
                    // An object carrying a PlayerMainController is never moved onto the hit point.
                    if (gameObject.GetComponent<PlayerMainController>() != null)
                    {
                        return;
                    }

                    gameObject.transform.position = hit.point;

                    // compute a random rotation around the up-vector afterwards
                    var f = Random.value * 360;
                    var randomOrientationUp = Quaternion.Euler(0, 0, f);
                    // LookRotation makes forward the surface normal, the Z spin turns the insect
                    // by f around that normal, and the 90° X turn maps the insect's up axis onto
                    // the normal.
                    var rot =  Quaternion.LookRotation(hit.normal) * (randomOrientationUp * Quaternion.Euler(90, 0, 0));
                    gameObject.transform.rotation = rot;
                    _isOnFloor = true;
                    if (_animations != null)
                    {
                        _animations.Play(animIdle);
                    }
                }
            }
            else
            {
                // Each update on the ground has a 0.5% chance of take-off. At one update per frame
                // and 60 frames per second, that averages about 3.3 seconds on the ground.
                if (_isOnFloor && RandomPercentChance(0.5f))
                {
                    _isOnFloor = false;
                    if (_animations != null)
                    {
                        _animations.Play(animFly);
                    }
                }
            }

            if (_isOnFloor == false)
            {
                if (_isTurning)
                {
                    transform.rotation = Quaternion.Slerp(transform.rotation,
                                              Quaternion.LookRotation(_targetInCollider - transform.position),
                                              rotationSpeedToUse * framesSkipped *
                                              Time.deltaTime);
                }
                else
                {
                    // On 30% of updates inside the bounds, the heading eases toward a random
                    // direction. insideUnitCircle is a Vector2, so that direction always has a z
                    // of 0.
                    if (RandomPercentChance(30))
                    {
                        transform.rotation = Quaternion.Slerp(transform.rotation,
                            Quaternion.LookRotation(Random.insideUnitCircle * 5),
                            rotationSpeedToUse * framesSkipped * 1.5f * Time.deltaTime);
                    }
                }
                // The insect moves along its own forward axis, scaled by framesSkipped.
                transform.Translate(0, 0, Time.deltaTime * speed * framesSkipped);
            }

        }
    }
}
