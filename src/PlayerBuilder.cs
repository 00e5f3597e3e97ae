/*
 * Places constructibles through a ghost preview. SetNewGhost spawns a ghost of the group's object
 * when the player holds the recipe's ingredients, free craft is on, or a source world object is
 * given, and it reapplies the last rotation used. InputOnRotateObject turns the ghost.
 * InputOnAction asks the ghost to place itself, and OnConstructed then removes either the source
 * object or the ingredients from the backpack. Only one ghost is tracked at a time, in _ghost, and
 * that field is cleared to null once the ghost is placed.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
	public class PlayerBuilder : MonoBehaviour
	{
		private Group _ghostGroupConstructible;
		private WorldObject _sourceWorldObject;
		private ConstructibleGhost _ghost;
		/// <summary>
		/// Seconds after creation before a ghost can be placed, unless free craft is on.
		/// </summary>
		private float _timeCantBuildInterval = 0.3f;
		private float _timeCreatedGhost;

		private Group _previousGroupConstructed;
		private int _rotationInShortSpan;
		private float _timeLastRotation;

		/// <summary>
		/// The ghost rotation in Euler angles, carried over to the next ghost. Zero means none, and
		/// it is reset on cancel or when a placement does not chain into a new ghost.
		/// </summary>
		private Vector3 _lastRotation;
		public bool SetNewGhost(Group groupConstructible, WorldObject wo = null)
		{
			_ghostGroupConstructible = groupConstructible;
			_sourceWorldObject = wo;
			
			List<Group> ingredientGroupList = groupConstructible.GetRecipe().GetIngredientsGroupInRecipe();
			bool playerHasAllIngredients = gameObject.GetComponent<PlayerMainController>().GetPlayerBackpack().GetInventory().ContainsItems(ingredientGroupList);
			bool freeCraft = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft();
			// Placing a given world object consumes that object rather than ingredients, so the
			// ingredient check does not apply.
			bool canCreateGhost = playerHasAllIngredients || freeCraft || wo != null;
			
			// An existing ghost blocks a new one; false is returned then, just as when the player
			// cannot afford the recipe.
			if (_ghost == null && canCreateGhost)
			{
				GameObject goPrefab = Instantiate(_ghostGroupConstructible.GetAssociatedGameObject());
				_ghost = goPrefab.AddComponent<ConstructibleGhost>();
				_ghost.InitGhost(_ghostGroupConstructible, GetComponent<PlayerAimController>(), _sourceWorldObject);
                gameObject.GetComponent<PlayerAudio>().PlayCreateGhost();
                _timeCreatedGhost = Time.time;

				// Building the same group twice in a row, without the accessibility key and
				// without a controller, shows the chain-build hint for 3 s.
				if (groupConstructible == _previousGroupConstructed
				    && !GetComponent<PlayerInputDispatcher>().IsPressingAccessibilityKey() && !GamepadConfig.Instance.GetIsUsingController())
				{
					Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_Infos_chain_build", 3f);
				}
				_previousGroupConstructed = groupConstructible;
				
				// Reapplying constructible rotation from previous pose
				if (math.lengthsq(_lastRotation) > math.EPSILON)
				{
					_ghost.gameObject.transform.rotation = Quaternion.Euler(_lastRotation);
					
					// Disabling look at constraint because we want to keep lastRotation
					ConstraintLookAtPlayer lookAtConstraint = _ghost.GetComponentInChildren<ConstraintLookAtPlayer>();
					if (lookAtConstraint != null)
					{
						Destroy(lookAtConstraint);
					}
				}
				
				return true;
			}
			return false;
		}
		
		public void InputOnRotateObject(Vector2 rotate, bool _isPressingAccessibilityKey)
		{
			if (rotate.y == 0)
			{
				return;
			}
            
			if (_ghost == null)
			{
				return;
			}
			
            GroupConstructible groupConstructible = _ghostGroupConstructible as GroupConstructible;
            bool isConstructibleFixed = groupConstructible != null && groupConstructible.GetRotationFixed();
			
			// Counts rotation inputs that arrive less than 0.33 s apart, and a longer gap resets
			// the count to 0.
			_rotationInShortSpan = (Time.time - _timeLastRotation) < 0.33f ? _rotationInShortSpan+1 : 0;
			
			// More than 25 quick inputs in a row show the rotate-quickly hint, unless the
			// accessibility key is held or the piece has fixed rotation.
			if (_rotationInShortSpan > 25 && !GetComponent<PlayerInputDispatcher>().IsPressingAccessibilityKey() && !isConstructibleFixed)
			{
				Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_Infos_rotate_quickly", 3f);
			}
			_timeLastRotation = Time.time;
			
			// Fixed-rotation pieces turn exactly 90 degrees per input, whatever its size.
			if (isConstructibleFixed) {
				float rotateDirection = rotate.y > 0 ? 1 : -1;
				_ghost.gameObject.transform.Rotate(0, 90 * rotateDirection, 0);
			}
			else if (_isPressingAccessibilityKey)
			{
				Vector3 localEulerAnglesFromGhost = _ghost.gameObject.transform.localEulerAngles;
				localEulerAnglesFromGhost.y += rotate.y;
				// Snaps to the next multiple of 90 in the input's direction: y 100 plus 5 gives
				// ceil(1.17) * 90 = 180, and y 100 minus 5 gives floor(1.06) * 90 = 90.
				localEulerAnglesFromGhost.y = rotate.y > 0 ? Mathf.Ceil(localEulerAnglesFromGhost.y / 90) * 90 : Mathf.Floor(localEulerAnglesFromGhost.y / 90) * 90;
				// Rotating by the difference changes only the y angle and keeps the other axes.
				_ghost.gameObject.transform.Rotate(0, localEulerAnglesFromGhost.y - _ghost.gameObject.transform.localEulerAngles.y, 0);
			}
			else
			{
				// Free rotation scales the raw input, so an input of 200 turns 10 degrees.
				_ghost.gameObject.transform.Rotate(0, rotate.y * 0.05f, 0);
			}

			_lastRotation = _ghost.gameObject.transform.rotation.eulerAngles;
		}

		public void InputOnAction(bool isPressingAccessibilityKey)
		{
			if (_ghost != null)
			{
				// Action inputs within 0.3 s of creating the ghost are ignored unless free craft
				// is on.
				if (Time.time < _timeCreatedGhost + _timeCantBuildInterval && !Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft())
				{
					return;
				}
				_ghost.Place(OnConstructed);
			}
		}

		private void OnConstructed(GameObject result)
		{
			// Cleared first so that SetNewGhost, which is called from the removal callback below,
			// can create a new ghost.
			_ghost = null;
			GetComponent<PlayerAudio>().PlayBuildGhost();
            GetComponent<PlayerAnimations>().AnimateConstruct(true);
            GetComponent<PlayerShareState>().StartConstructing();
            // Invoke finds StopAnimation by name, so renaming that method stops the construct bool
            // from being cleared after 0.5 s.
            Invoke("StopAnimation", 0.5f);
			Inventory inventory = GetComponent<PlayerBackpack>().GetInventory();
			if (_sourceWorldObject != null)
			{
				InventoriesHandler.Instance.RemoveItemFromInventory(_sourceWorldObject, inventory);
			}
			else
			{
				InventoriesHandler.Instance.RemoveItemsFromInventory(_ghostGroupConstructible.GetRecipe().GetIngredientsGroupInRecipe(), inventory, true, true,
					(success) =>
					{
						// After a successful removal with the accessibility key held, another
						// ghost of the same group is started and keeps the rotation. Otherwise the
						// stored rotation is dropped.
						if (success && GetComponent<PlayerInputDispatcher>().IsPressingAccessibilityKey())
						{
							SetNewGhost(_ghostGroupConstructible);
						}
						else
						{
							_lastRotation = Vector3.zero;
						}
					});
			}
		}
		
        public bool GetIsGhostExisting()
        {
            return _ghost != null;
        }
        
		public void InputOnCancelAction()
		{
			if (_ghost != null)
			{
				_ghost.GetComponent<ConstructibleGhost>().DestroyGhost();
				_lastRotation = Vector3.zero;
			}
        }

		private void StopAnimation()
		{
            GetComponent<PlayerAnimations>().AnimateConstruct(false);
		}
	}
}
