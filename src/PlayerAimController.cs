/*
 * Finds what the player is looking at and manages hover state on it. Update rebuilds the aim ray
 * through the screen centre each frame, while a coroutine casts it every 0.05 s when the player
 * can move. Each cast picks a layer mask and range from the multitool state, gathers the
 * Actionnable components on the hit collider (or on the children of a GroupNetworkContainer),
 * sends OnHoverOut to the old set and OnHover to the new one, and reports the hit distance to the
 * multitool light. In Deconstruct state, a miss retries once on the common layers. A counter
 * cycling through 17 values makes one tick in seventeen use the commonIgnoredAndWater mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
	public class PlayerAimController : MonoBehaviour
	{
        /// <summary>
        /// The actionnables under the current hit. PlayerActionController reads this same list, so
        /// it is cleared and refilled in place.
        /// </summary>
        List<Actionnable> _aimedActionnables = new List<Actionnable>(100);
		/// <summary>
		/// The actionnables that last got OnHover, kept so the next change can send them
		/// OnHoverOut.
		/// </summary>
		List<Actionnable> _lastAimedActionnables = new List<Actionnable>(100);
		private Camera _camera;
		private Collider _lastAimedCollider;
		private float _distanceHitLimit;
		private Ray _aimingRay;
		private int _layerMask;
		private PlayerMultitool _playerMultitool;
		private PlayerCanAct _playerCanAct;
		private DataConfig.MultiToolState _previousMultitoolState;
		private int _counterRays;
		private bool _hasActionnableAfterWater;

		private void Start() {
			_camera = GetComponentInChildren<Camera>();
			_playerMultitool = GetComponent<PlayerMultitool>();
			_playerCanAct = GetComponent<PlayerCanAct>();
			_previousMultitoolState = _playerMultitool.GetState();
			_lastAimedActionnables = new List<Actionnable>();
			// Without a child camera, Update is turned off, so the aim ray is never rebuilt from a
			// camera.
			if (_camera == null) {
				this.enabled = false;
			}
			StartCoroutine(UpdateRay(0.05f));
		}
	
		private IEnumerator UpdateRay(float timeRepeat) {
			WaitForSeconds wait = new WaitForSeconds(timeRepeat);
			while(true) {
				if (_playerCanAct.GetCanMove()) {
					_counterRays++;
					// Runs 1 to 16 and then 0. Ticks where it is 0 use the commonIgnoredAndWater
					// mask and may keep a drink target hovered.
					if (_counterRays > 16) {
						_counterRays = 0;
					}
					Debug.DrawRay(_aimingRay.origin, _aimingRay.direction * 10, Color.yellow);
					HandleAiming();
				}
				yield return wait;
			}
		}
	
		private void Update() {
			// A ray through the viewport centre, which is where the crosshair sits.
			_aimingRay = _camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		}

		public List<Actionnable> GetAimedActionnables() {
			return _aimedActionnables;
		}
	
		public Ray GetAimRay() {
			return _aimingRay;
		}
	
		private void HandleAiming(bool forceCommon = false) {
			SetLayerMaskAndDistance(forceCommon);
			if (Physics.Raycast(_aimingRay, out RaycastHit hitInfo, _distanceHitLimit, _layerMask)) {
				if (_previousMultitoolState != _playerMultitool.GetState()) {
					_lastAimedCollider = null;
				}

				_previousMultitoolState = _playerMultitool.GetState();
				
				// A trigger hit while nothing is aimed reports 0, which leaves the light undimmed.
				_playerMultitool.GetMultiToolLight().SetCurrentAimDistance((_aimedActionnables.Count == 0 && hitInfo.collider.isTrigger) ? 0 : hitInfo.distance);

// if the new hitted collider is same as previous, then act as if it still hits the previous one
				if (hitInfo.collider == _lastAimedCollider || hitInfo.transform.GetComponentInParent<GhostFx>() != null) {
					return;
				}
				// On counter-0 ticks, the remembered collider is not replaced, so the next regular
				// tick does not treat this hit as already seen.
				_lastAimedCollider = _counterRays == 0 ? _lastAimedCollider : hitInfo.collider; 

				_aimedActionnables.Clear();
				// Fills the list with every Actionnable on the hit collider's object.
				hitInfo.collider.GetComponents(_aimedActionnables);
				if (_aimedActionnables.Count == 0 && hitInfo.transform.GetComponent<GroupNetworkContainer>() != null) {
					hitInfo.transform.GetComponentsInChildren(_aimedActionnables);
				}

				if (_aimedActionnables.Count == 0) {
					SetHoverOut(_lastAimedActionnables);
					_lastAimedActionnables.Clear();
					_hasActionnableAfterWater = false;
					// In Deconstruct with nothing actionnable on the hit, this retries once with
					// the common mask, and forceCommon stops further recursion.
					if(_playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct && !forceCommon) {
						HandleAiming(true);
						return;
					}
				}
				else if (_aimedActionnables.Count > 0) {
					SetHoverOut(_lastAimedActionnables);
					SetOnHover(_aimedActionnables);
					_lastAimedActionnables.Clear();
					foreach (Actionnable actionnable in _aimedActionnables) {
						_lastAimedActionnables.Add(actionnable);
					}
					if (_counterRays == 0) {
						// An actionnable found on a counter-0 tick makes later ticks keep the
						// commonIgnoredAndWater mask until a hit yields none.
						_hasActionnableAfterWater = true;	
					}
				}
			}
			else {
				_playerMultitool.GetMultiToolLight().SetCurrentAimDistance(0);
				// On a counter-0 miss, a drink target that is currently hovered is kept.
				if (_counterRays == 0 && _lastAimedActionnables.Count > 0 && _lastAimedActionnables[0] is ActionDrink) {
					return;
				}

				if (_playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct && !forceCommon) {
					HandleAiming(true);
					return;
				}

				// Hover is only cleared when a collider is remembered, so repeated misses do
				// nothing.
				if (_lastAimedCollider != null) {
					SetHoverOut(_lastAimedActionnables);
					_lastAimedActionnables.Clear();
					_aimedActionnables.Clear();
					_lastAimedCollider = null;
				}
			}
		}

		private void SetLayerMaskAndDistance(bool forceCommon = false) {
			if(!forceCommon && _playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct) {
				// Deconstruct looks only at the deconstruction layer, up to 10 units away. Other
				// states look at every layer except the ignored ones, within 3.5 units.
				_layerMask = LayerMask.GetMask(GameConfig.layerDeconstructionName);
				_distanceHitLimit = 10;
			}
			else {
				_layerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);
				_distanceHitLimit = 3.5f;
				if(_counterRays == 0 || _hasActionnableAfterWater) {
					_layerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater);
				}
			}
		}
		
		private void SetOnHover(List<Actionnable> actionnables) {
			foreach(Actionnable actionnable in actionnables) {
				actionnable.OnHover();
			}
		}
	
		private void SetHoverOut(List<Actionnable> actionnables) {
			foreach(Actionnable actionnable in actionnables) {
				if (actionnable != null) {
					actionnable.OnHoverOut();	
				}
			}
		}
    }
}
