/*
 * Runs the multitool's mining particles and sound. StartMining copies the target's first child
 * mesh and material onto the rock particles, plays the three particle systems, enables the
 * component so Update re-aims them each frame, and shows the particle collider. StopMining stops
 * them, disables the component and hides the collider two seconds later. The aim is a ray toward
 * the target when aimToTarget is set, otherwise the local player's aim ray. GetMineTime shortens a
 * 0.8 s base by the percentage given to SetMineTimeReducer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
	public class MultiToolMine : MonoBehaviour
	{
		[SerializeField] public ParticleSystem particlesRocks;
		[SerializeField] public ParticleSystem particlesRay;
		[SerializeField] public ParticleSystem particlesImpact;
		[SerializeField] public GameObject particlesCollider;

		private float _mineTimeReducer;
		private float _mineTime = 0.8f;
		
		private GameObject _currentTarget;
		private PlayerMainController _playerMainController;

		private void Start()
		{
			particlesRocks.Stop();
			particlesRay.Stop();
			particlesImpact.Stop();
			// The controller is only fetched once the local player has started. HandleAudio needs
			// it whenever no target is set.
			Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
			{
				_playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
			});
			this.enabled = false;
		}

		private void Update()
		{
			SetParticlesOrientation();
		}

		private void SetParticlesOrientation()
		{
			Vector3 hitPoint = Vector3.zero;
			Ray aimRay;

			if (_currentTarget != null)
			{
				Vector3 origin = transform.position;
				aimRay = new Ray(origin, _currentTarget.transform.position - origin);
			}
			else
			{
				if (_playerMainController == null)
				{
					return;
				}

				aimRay = _playerMainController.GetAimController().GetAimRay();
			}
			
			// Without a hit, the point stays at the world origin and the impact and rock particles
			// move there.
			if (Physics.Raycast(aimRay, out RaycastHit hitInfo))
			{
				hitPoint = hitInfo.point;
			}
		
			particlesImpact.transform.position = hitPoint;
			particlesRocks.transform.position = hitPoint;
			// The rocks are turned to face the tool, and the ray is turned to face the hit point.
			particlesRocks.transform.LookAt(gameObject.transform);
			particlesRay.transform.LookAt(hitPoint);
		}
		
		public void StartMining(GameObject target, bool aimToTarget = false)
		{
			ParticleSystemRenderer particlesRendererRocks = particlesRocks.GetComponent<ParticleSystemRenderer>();
			particlesRendererRocks.mesh = target.GetComponentInChildren<MeshFilter>().mesh;
			particlesRendererRocks.material = target.GetComponentInChildren<MeshRenderer>().sharedMaterials[0];
			
			particlesRocks.Play();
			particlesRay.Play();
			particlesImpact.Play();
			this.enabled = true;
			// With a target set, HandleAudio returns at once, so no recolt sound starts or stops
			// for this run.
			_currentTarget = aimToTarget ? target : null;
			
			// Cancels a pending DisableCollider from an earlier StopMining so the collider stays
			// on for this run.
			StopAllCoroutines();
			particlesCollider.SetActive(true);
			HandleAudio(true);
		}
		
		public void StopMining(bool miningComplete)
		{
			particlesRocks.Stop();
			particlesRay.Stop();
			particlesImpact.Stop();
			this.enabled = false;
			
			StartCoroutine(DisableCollider());
			HandleAudio(false, miningComplete);
		}

		private IEnumerator DisableCollider()
		{
			yield return new WaitForSeconds(2f);
			particlesCollider.SetActive(false);
		}

		public float GetMineTime()
		{
			// The reducer is a percentage: 25 gives 0.8 - 0.2 = 0.6 s, and 100 gives 0.
			return _mineTime - ((_mineTime * _mineTimeReducer) / 100);
		}
		
		public void SetMineTimeReducer(float mineTimeReducer)
		{
			_mineTimeReducer = mineTimeReducer;
		}
		
		private void HandleAudio(bool isMining, bool miningComplete = true)
		{
			if (_currentTarget != null)
			{
				return;
			}
			
			if (isMining)
			{
				_playerMainController.GetPlayerAudio().PlayRecolt(true, _mineTimeReducer);
			}
			else if (!miningComplete)
			{
				_playerMainController.GetPlayerAudio().PlayRecolt(false);
			}
		}
	}
}
