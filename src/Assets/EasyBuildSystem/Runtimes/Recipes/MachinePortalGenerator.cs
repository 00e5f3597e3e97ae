/*
 * Shows and hides a portal machine. Opening activates the entry portal, points its teleport at a
 * loaded world instance's player spawn, optionally spawns a return portal there, and starts the
 * particles and sounds. Closing reverses this and destroys the return portal. Each instance
 * registers with WorldInstanceHandler on Start and unregisters on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class MachinePortalGenerator : MonoBehaviour
    {
        public List<ParticleSystem> particlesOnOpen;
        [Tooltip("The entry portal")]
        public MachinePortal machinePortal;
        [Tooltip("The game object created on the other end")]
        public GameObject returnPortalGameObject;
        public AudioSource soundOnOpening;
        public AudioSource soundOnClose;
        public AudioSource soundIsOpen;

        private GameObject _currentReturnPortal;
        
        private void Start()
        {
            // Starts closed, so the entry portal stays inactive until OpenPortal is called.
            ClosePortal();
            Managers.GetManager<WorldInstanceHandler>().RegisterMachinePortalGenerator(this);
        }

        public void OpenPortal(WorldInstanceScene loadedWorldInstanceScene, GameObject playerSpawn, bool generareReturnPortal)
        {
            if (generareReturnPortal)
            {
                _currentReturnPortal = Instantiate(returnPortalGameObject, playerSpawn.transform.position, playerSpawn.transform.rotation);
                // Parenting to this machine ties the return portal to it. Its teleport leads back
                // to the entry portal's exit point.
                _currentReturnPortal.transform.parent = gameObject.transform;
                _currentReturnPortal.GetComponentInChildren<MachinePortal>().SetTeleportPosition(machinePortal.GetExitPosition().transform.position, machinePortal.GetExitPosition().transform.rotation, false);    
            }
            
            var exitPortal = returnPortalGameObject.GetComponentInChildren<MachinePortal>().GetExitPosition();
            // The prefab's exit transform is used as an offset from the player spawn: its position
            // is added and its rotation composed to place the entry portal's destination.
            machinePortal.SetTeleportPosition(playerSpawn.transform.position + exitPortal.transform.position,  playerSpawn.transform.rotation * exitPortal.transform.rotation, true);    
            
            machinePortal.gameObject.SetActive(true);
            SetParticles(true);
            
            soundOnOpening.Play();
            soundIsOpen.Play();
        }

        public void ClosePortal()
        {
            machinePortal.gameObject.SetActive(false);
            SetParticles(false);
            
            soundIsOpen.Stop();
            soundOnClose.Play();
            
            if (_currentReturnPortal != null)
            {
                Destroy(_currentReturnPortal);
            }
        }

        private void SetParticles(bool playParticles)
        {
            foreach (var particle in particlesOnOpen)
            {
                if (playParticles)
                {
                    particle.Play();
                }
                else
                {
                    particle.Stop();
                }
            }
        }


        private void OnDestroy()
        {
            // Unregistering is skipped while the scene is unloading or when the handler is gone.
            if (gameObject.scene.isLoaded && Managers.GetManager<WorldInstanceHandler>() != null)
            {
                Managers.GetManager<WorldInstanceHandler>().UnregisterMachinePortalGenerator(this);
            }
        }
    }
}
