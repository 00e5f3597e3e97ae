/*
 * Moves a spawned asteroid forward with growing speed and size until its trigger touches something
 * that should stop it. On impact it swaps the tail effects and trail sound for the impact ones,
 * hides the body, shakes the camera, damages a nearby exposed player and asks the impact handler
 * to create the impact. The spawner must call DefineVariables, which draws speed, acceleration,
 * cap and size from the serialized ranges, and SetLinkedAsteroidEvent before any impact, since
 * OnTriggerEnter decrements that event's live count. The hasCrashed flag stops both movement and
 * further impact handling once set.
 */
using Unity.Mathematics;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace SpaceCraft
{
    public class Asteroid : MonoBehaviour
    {
        [Tooltip("Asteroid object will be destroy X sec after impact")]
        public float destroyTime = 10f;
        
        [Header("Values")]
        public Vector2 initialSpeedRange;
        public Vector2 accelerationRange;
        public Vector2 maxAccelerationRange;
        public Vector2 maxScaleRange;

        public GameObject fxContainerTail;
        public GameObject fxContainerImpact;
        public GameObject asteroidBody;
        public AudioSource audioExplosion;
        public AudioSource audioTrail;

        public bool shakeOnImpact;
        public bool doDamage;
        
        [Header("Spawning group")]
        public float numberOfResourceInDebris;
        /// <summary>
        /// Resolved into associatedGroups by id in Start.
        /// </summary>
        public System.Collections.Generic.List<GroupDataItem> groupsSelected;
        
        // here for optimization to avoid foreach loops 
        private System.Collections.Generic.List<GroupItem> associatedGroups = new System.Collections.Generic.List<GroupItem>();
        
        [Header("Debris")]
        public System.Collections.Generic.List<GameObject> debrisRocks;
        public int debrisNumber;
        [Tooltip("If true, asteroid body will be placed on terrain")]
        public bool placeAsteroidBody;
        [Tooltip("In seconds")]
        public float debrisDestroyTime;
        public float debrisSize;

        [Header("Crater")]
        [Tooltip("If not null, a game Object will be placed on terrain impact place")]
        public GameObject craterGameObject;
        [Tooltip("In seconds")]
        public float craterDestroyTime;

        private bool hasCrashed;

        private float initialSpeed;
        private float acceleration;
        private float maxAcceleration;
        private float maxScale;
        private float maxLiveTime = 180; // asteroids will be destroy after this time

        private AsteroidEventData linkedAsteroidEvent;
        
        /// <summary>
        /// Generator state after the four draws in DefineVariables, passed on to the impact handler
        /// at impact.
        /// </summary>
        private Random _random;
        private bool _createResources;

        /// <summary>
        /// Starts with only the tail effects and trail sound running, and schedules removal after
        /// maxLiveTime even if the asteroid never hits anything.
        /// </summary>
        private void Start()
        {
            SetFxStatuts(fxContainerTail, true);
            SetFxStatuts(fxContainerImpact, false);

            Destroy(gameObject, maxLiveTime);

            if (audioExplosion != null)
            {
                audioExplosion.Stop();
            }

            if (audioTrail != null)
            {
                audioTrail.Play();
            }

            // Each selected group id is looked up once here, so GetAssociatedGroups can return
            // ready objects without a loop later.
            foreach(GroupDataItem groupDataItem in groupsSelected)
            {
                associatedGroups.Add((GroupItem)GroupsHandler.GetGroupViaId(groupDataItem.id));
            }
        }

        private void Update()
        {
            if (hasCrashed)
            {
                return;
            }

            // Speed per second is initialSpeed × acceleration. Acceleration then grows by its own
            // value times deltaTime, roughly exponentially: 2 at 0.02 s per frame becomes 2.04. It
            // is then clamped to maxAcceleration.
            transform.position += transform.forward * Time.deltaTime * initialSpeed * acceleration;
            acceleration += acceleration * Time.deltaTime;

            if (acceleration > maxAcceleration)
            {
                acceleration = maxAcceleration;
            }

            // apply acceleration size
            if (transform.localScale.magnitude <= new Vector3(maxScale, maxScale, maxScale).magnitude)
            {
                // Scale grows by acceleration / 10000 on every axis each frame. The check compares
                // vector lengths, so a uniform scale stops growing once it passes maxScale, after
                // at most one extra step.
                transform.localScale += new Vector3(acceleration / 10000, acceleration / 10000, acceleration / 10000);
            }
        }

        /// <summary>
        /// Must run before the first Update, or speed and acceleration stay zero and the asteroid
        /// does not move. Random is a struct, so these draws advance this method's copy and not the
        /// caller's generator.
        /// </summary>
        public void DefineVariables(Random random, bool createResources)
        {
            initialSpeed = random.NextFloat(initialSpeedRange.x, initialSpeedRange.y);
            acceleration = random.NextFloat(accelerationRange.x, accelerationRange.y);
            maxAcceleration = random.NextFloat(maxAccelerationRange.x, maxAccelerationRange.y);
            maxScale = random.NextFloat(maxScaleRange.x, maxScaleRange.y);
            
            _random = random;
            this._createResources = createResources;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (hasCrashed)
            {
                return;
            }

            // if we collide with something that is not supposed to stop the asteroid, quit
            if (other.gameObject.GetComponent<Sector>() != null)
                return;
            if (other.gameObject.GetComponent<SectorEnter>() != null)
                return;
            if (other.gameObject.GetComponent<SectorExit>() != null)
                return;
            if (other.gameObject.GetComponent<EnvironmentVolume>() != null)
                return;
            if (other.gameObject.GetComponent<UnityEngine.Rendering.Volume>() != null)
                return;
            // Both a direct Asteroid component and one on a parent are checked, so touching
            // another asteroid's child colliders is ignored too.
            if (other.gameObject.GetComponent<Asteroid>() != null)
                return;
            if (other.gameObject.GetComponentInParent<Asteroid>() != null)
                return;
            if (other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast))
                return;

            if (asteroidBody.GetComponentInChildren<Turn_Move>() != null)
            {
                Destroy(asteroidBody.GetComponentInChildren<Turn_Move>());
            }

            SetFxStatuts(fxContainerTail, false);
            SetFxStatuts(fxContainerImpact, true);

            if (audioExplosion != null)
            {
                audioExplosion.Play();
            }

            if (audioTrail != null)
            {
                audioTrail.Stop();
            }

            // Removing the collider, together with hasCrashed, stops further impacts. The object
            // itself lingers for destroyTime so the impact effects and explosion sound can play.
            Destroy(GetComponent<Collider>());
            asteroidBody.SetActive(false);

            PlayerMainController playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();

            float distance = Vector3.Distance(playerMainController.transform.position, transform.position);

            if (shakeOnImpact)
            {
                // Shake strength falls with distance: under 10 gives 0.35, under 20 gives 0.3,
                // over 270 gives 0, over 200 gives 0.1, and 20 to 200 keeps 0.2, so 150 units
                // gives 0.2. The near checks come first, so the far checks only ever see distances
                // of 20 or more.
                float shakeValue = 0.2f;
                if (distance < 10)
                {
                    shakeValue = 0.35f;
                }
                else if (distance < 20)
                {
                    shakeValue = 0.3f;
                }
                else if (distance > 270)
                {
                    shakeValue = 0;
                }
                else if (distance > 200)
                {
                    shakeValue = 0.1f;
                }

                playerMainController.GetPlayerCameraShake().SetShaking(true, shakeValue, 0.15f);

                // The impact handler is called only inside this branch, so an asteroid without
                // shakeOnImpact creates no impact through it.
                Managers.GetManager<AsteroidsImpactHandler>().CreateImpact(gameObject.transform.position, this, _random, _createResources);
            }

            // Damage applies only when the player is outside a livable place. Within 5 units costs
            // 65 health and within 17 costs 30; both bands unlock the meteor-hit achievement, with
            // different view damage values.
            if (doDamage && !playerMainController.GetPlayerDirectEnvironment().GetIsInLivable())
            {
                if(distance < 5)
                {
                    playerMainController.GetPlayerView().GetDamage(0.6f);
                    playerMainController.GetPlayerGaugesHandler().AddHealth(-65);
                    Managers.GetManager<AchievementsHandler>().UnlockAchievemement(AchievementsData.Ids.EVENT_METEORHIT);
                }
                else if (distance < 17)
                {
                    playerMainController.GetPlayerView().GetDamage(0.8f);
                    playerMainController.GetPlayerGaugesHandler().AddHealth(-30);
                    Managers.GetManager<AchievementsHandler>().UnlockAchievemement(AchievementsData.Ids.EVENT_METEORHIT);
                }
            }

            // Frees a slot under the simultaneous limit. The total count is left as it is, so
            // maxAsteroidsTotal still counts this asteroid.
            linkedAsteroidEvent.ChangeExistingAsteroidsCount(-1);

            // remove item
            Destroy(gameObject, destroyTime);

            hasCrashed = true;
        }

        /// <summary>
        /// Plays every particle system found under container when status is true and stops them
        /// otherwise, skipping null entries.
        /// </summary>
        private void SetFxStatuts(GameObject container, bool status)
        {
            ParticleSystem[] particles = container.GetComponentsInChildren<ParticleSystem>();

            foreach(ParticleSystem particle in particles)
            {
                if(particle == null)
                {
                    continue;
                }

                if (status)
                {
                    particle.Play();
                }
                if (!status)
                {
                    particle.Stop();
                }
            }
        }

        public GameObject GetAsteroidBody()
        {
            return asteroidBody;
        }

        /// <summary>
        /// Returns the list filled in Start itself, not a copy, so a caller that modifies it
        /// changes this asteroid's groups.
        /// </summary>
        public System.Collections.Generic.List<GroupItem> GetAssociatedGroups()
        {
            return associatedGroups;
        }

        public void SetLinkedAsteroidEvent(AsteroidEventData _linkedAsteroidEvent)
        {
            linkedAsteroidEvent = _linkedAsteroidEvent;
        }

        /// <summary>
        /// Read-only access to the serialized debris and crater settings; CreateImpact receives
        /// this component.
        /// </summary>
        public System.Collections.Generic.List<GameObject> GetDebrisObjects()
        {
            return debrisRocks;
        }

        public int GetDebrisNumber()
        {
            return debrisNumber;
        }

        public float GetDebrisDestroyTime()
        {
            return debrisDestroyTime;
        }
        public float GetDebrisSize()
        {
            return debrisSize;
        }

        public float GetNumberOfResourceInDebris()
        {
            return numberOfResourceInDebris;
        }

        public bool GetPlaceAsteroidBody()
        {
            return placeAsteroidBody;
        }

        public GameObject GetCraterGameObject()
        {
            return craterGameObject;
        }

        public float GetCraterDestroyTime()
        {
            return craterDestroyTime;
        }
    }
}
