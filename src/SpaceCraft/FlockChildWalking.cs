/*
 * Moves a ground animal over the surface inside the flock controller's area bounds. Start
 * randomizes its speed, places it at a random point and drops it onto the ground with a raycast.
 * Each throttled update then randomly starts or stops walking, switches idle animations and snaps
 * the animal to the floor again. When the controller pauses updates, the animator is disabled once
 * and an animal outside the bounds is placed back inside. If no floor is found before
 * maxTriesSetOnFloor raycasts, the GameObject destroys itself; without a controller the animal
 * shows a frozen idle pose.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class FlockChildWalking : FlockChild
    {
        public float speed;
        public bool canWalk = true;
        public List<string> animParamIdleAnimations;
        public string animParamWalking;
        [Tooltip("Will raycast and position the object every X frame when walking")]
        public int setOnFloorEveryXFrame;

        private static LayerMask ignoredLayerMasks;
        private Animator animator;
        private bool isOutOfBounds;

        private bool isWalking;
        
        private int walkedFrames;

        /// <summary>
        /// Makes the pause branch run once when a pause begins, not on every paused frame.
        /// </summary>
        private bool previousStateWasEnabled;
        private Bounds areaBounds;

        private bool wasSetOnFloor;
        private int setOnFloorAttempts;
        private int maxTriesSetOnFloor = 20;
        
        private void Start()
        {
            base.Start();
            animator = GetComponentInChildren<Animator>();
            if (flockController == null)
            {
                animator.speed = 0;
                animator.Play("Idle",0,0.1f);
                return;
            }
            ignoredLayerMasks = ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater);
            areaBounds = flockController.GetAreaBounds();

            var speedOffset = Random.Range(0, 33f);
            speed += Random.Range(0, 1f) >= 0.5f ? speed * speedOffset / 100 : speed * speedOffset / 100 * -1;
            speed *= flockController.GetSpeedMultiplier();
            // The animator stops entirely while the animal is off screen.
            animator.cullingMode = AnimatorCullingMode.CullCompletely;
            PlaceRandomlyInBounds();
        }
        

        private void Update()
        {
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            if (flockController == null)
            {
                return;
            }
            if (!flockController.GetShoudUpdateFlockChildren())
            {
                if (previousStateWasEnabled)
                {
                    isWalking = false;
                    animator.enabled = false;
                    animator.SetBool(animParamWalking, false);
                    previousStateWasEnabled = false;
                    // Only a paused animal outside the bounds is moved, and PlaceRandomlyInBounds
                    // also runs the floor raycast again.
                    if (!areaBounds.Contains(transform.position))
                    {
                        PlaceRandomlyInBounds();
                    }
                }
                return;
            }

            previousStateWasEnabled = true;
            // Updates run once every framesSkipped frames, the same throttling the insects use.
            var framesSkipped = flockController.GetFramesToSkip() + 1;
            if (Time.frameCount % framesSkipped != 0)
            {
                return;
            }

            animator.enabled = true;
            isOutOfBounds = !areaBounds.Contains(transform.position);
            SetWalkingAndAnimationStatus(framesSkipped);
        }

        private void SetWalkingAndAnimationStatus(int _framesSkipped)
        {
            // This check counts every SetOnFloor call made before a floor is found, so the animal
            // is removed after 20 raycasts without a hit.
            if (!wasSetOnFloor && setOnFloorAttempts >= maxTriesSetOnFloor)
            {
                Destroy(gameObject);
                return;
            }
            
            if (!wasSetOnFloor) 
            {
                // Until a floor is found, each update has a 5% chance to retry, and each retry
                // starts the ray higher.
                if(setOnFloorAttempts < maxTriesSetOnFloor && RandomPercentChance(5))
                {
                    SetOnFloor(true, true);
                }
                
            }
            // Walking can start only inside the bounds and with framesSkipped below 3, on 0.1% of
            // updates.
            if (canWalk && !isOutOfBounds && (!isWalking) && _framesSkipped < 3 && RandomPercentChance(0.1f))
            {
                isWalking = true;
                animator.SetBool(animParamWalking, true);
            }

            // Walking stops when the animal is out of bounds or on 1% of updates. The animal then
            // fires a random idle trigger and snaps to the floor without a random spin.
            if (isOutOfBounds || (isWalking && RandomPercentChance(1)))
            {
                isWalking = false;
                animator.SetBool(animParamWalking, false);
                SetAnimation(GetRandomIdleAnimation());
                walkedFrames = 0;
                SetOnFloor(false, false);
            }

            if (isWalking)
            {
                // Translation is scaled by framesSkipped, so distance per second stays about the
                // same under throttling.
                transform.Translate(0, 0, Time.deltaTime * speed * _framesSkipped);
                walkedFrames++;
                if (walkedFrames % setOnFloorEveryXFrame == 0)
                {
                    walkedFrames = 0;
                    SetOnFloor(false, false);
                }
            }
            else
            {
                if (RandomPercentChance(0.1f))
                {
                    SetAnimation(GetRandomIdleAnimation());
                }
            }
        }

        private void SetAnimation(string animationName)
        {
            animator.SetTrigger(animationName);
        }

        private void SetOnFloor(bool _randomRotation = true, bool _increaseRayStartUp = false)
        {
            var t = gameObject.transform;

            // Subtracting up * -0.25 starts the ray 0.25 units above the animal, so a surface it
            // stands on is still hit.
            var pos = t.position - Vector3.up * -0.25f;
            if (_increaseRayStartUp)
            {
                // This uses integer division: -setOnFloorAttempts / 4 is 0 for up to 3 attempts
                // and -2 at 8, so the start rises one unit for every four attempts.
                pos -= Vector3.up * (-setOnFloorAttempts / 4);
            }
            var downwards = Vector3.down;
            var ray = new Ray(pos, downwards);

            // The ray searches up to 100 units down and skips the layers in
            // GameConfig.commonIgnoredAndWater.
            if (Physics.Raycast(ray, out var hit, 100, ignoredLayerMasks))
            {
                if (gameObject.GetComponent<PlayerMainController>() != null)
                {
                    return;
                }
                gameObject.transform.position = hit.point;
                var f = _randomRotation ? Random.value * 360 : 0;
                var randomOrientationUp = Quaternion.Euler(0, 0, f);
                // f is 0 when no random rotation is asked for, so the yaw then depends only on the
                // surface normal.
                var rot =  Quaternion.LookRotation(hit.normal) * (randomOrientationUp * Quaternion.Euler(90, 0, 0));
                gameObject.transform.rotation = rot; 
                wasSetOnFloor = true;
            }

            // Every call is counted, including calls that hit.
            setOnFloorAttempts++;
        }

        private string  GetRandomIdleAnimation()
        {
            // The integer overload of Random.Range excludes its upper bound, so the result is
            // always a valid index into the list.
            return animParamIdleAnimations[Random.Range(0, animParamIdleAnimations.Count)];
        }

        private void PlaceRandomlyInBounds()
        {
            var extents = areaBounds.extents;
            // The offsets fall within the bounds' extents but are applied as localPosition. They
            // are relative to the parent, not to areaBounds.center.
            var randomPos = new Vector3(Random.Range(-extents.x, extents.x), Random.Range(-extents.y, extents.y),
                Random.Range(-extents.z, extents.z));
            transform.localPosition = randomPos;
            SetOnFloor();
        }
    }
}
