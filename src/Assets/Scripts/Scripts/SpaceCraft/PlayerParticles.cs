/*
 * Controls the player's particle effects: rain emission, a jetpack particle object, and ground
 * dust. A coroutine started in Start checks every half second and, while dust is enabled and the
 * player is on terrain, spawns a dust burst at the ground hit point that destroys itself after 8
 * seconds. The owning client also keeps a front dust system playing. PlayerMovable turns the dust
 * on and off through SetGroundDustStatus together with the jetpack.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft { 
    public class PlayerParticles : MonoBehaviour
    {
        public ParticleSystem rainParticles;
        public ParticleSystem dustParticles, dustParticlesFront;
        public GameObject jetPackParticle;

        private PlayerGroundRelation _playerGroundRelation;
        private bool _spawnDustOnGround,_owner;

        private void Start()
        {
            _playerGroundRelation = GetComponent<PlayerGroundRelation>();
            // Ownership is read once at Start, so the front dust follows ownership as it was then.
            _owner = GetComponent<Unity.Netcode.NetworkObject>().IsOwner;

            StartCoroutine(SpawnDustOnGround());

        }

        public void SetRainParticlesEmission(float emissionNumber)
        {
            ParticleSystem.EmissionModule rainemission = rainParticles.emission;
            rainemission.rateOverTime = (ParticleSystem.MinMaxCurve)emissionNumber;
            // The rate is always stored, but the rain object is active only above 20, so an
            // emission of 15 leaves the rain hidden.
            rainParticles.gameObject.SetActive((emissionNumber > 20f));
        }

        public void SetGroundDustStatus(bool spawnDust)
        {
            _spawnDustOnGround = spawnDust;
        }

        public void SetJetpackStatus(bool active)
        {
            jetPackParticle.SetActive(active);
        }

        IEnumerator SpawnDustOnGround()
        {
            WaitForSeconds wait = new WaitForSeconds(.5f);

            while (true)
            {   
                // Checking the null first keeps the loop harmless if PlayerGroundRelation is
                // missing.
                if (_spawnDustOnGround && _playerGroundRelation != null && _playerGroundRelation.GetIsOnTerrain())
                {
                    GameObject dustinstantiated = Instantiate(dustParticles, _playerGroundRelation.GetGroundHit(), Quaternion.identity).gameObject;
                    Destroy(dustinstantiated, 8f);
                    
                    if(_owner)
                    {
                        if(_spawnDustOnGround)
                        {
                            if(!dustParticlesFront.isPlaying)
                            {
                                dustParticlesFront.Play();
                            }
                        }
                        else
                        {
                            dustParticlesFront.Stop();
                        }
                    }
                }

                yield return wait;

            }
        }
    }
}
