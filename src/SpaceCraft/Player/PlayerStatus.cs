/*
 * Runs a networked dying countdown and respawns the player when it ends. The server polls the
 * gauges and raises the dying flag. The owner reacts to changes of that flag by starting the timer
 * and sound and by clearing the owner-written ready flag, which blocks new countdowns until
 * recovery is done. While the player is dying, the owner fades the overlay and sound, and the
 * server clears the flag once thirst, oxygen and health are all above zero or time runs out.
 * Clearing it on the owner refills empty gauges and calls DieAndRespawn, which uses RPCs so the
 * owner moves and the server applies consequences.
 */
using Unity.Mathematics;
using Unity.Netcode;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
	/// <summary>
	/// Handle events relating to taking damage 
	/// </summary>
	public partial class PlayerStatus : NetworkBehaviour
	{
		private NetworkVariable<bool> _instantDeath = new(writePerm: NetworkVariableWritePermission.Server);
		private NetworkVariable<bool> _isDying = new(writePerm: NetworkVariableWritePermission.Server);
		/// <summary>
		/// Starts true and only the owner writes it; the server begins a countdown only while it is
		/// true, so a new one cannot start before the owner has handled the end of the previous
		/// one.
		/// </summary>
		private NetworkVariable<bool> _ready = new(true, writePerm: NetworkVariableWritePermission.Owner);

		public GroupData canisterGroup;
		public AudioSource dyingSound;
		
		private Image _dyingOveraly;
		/// <summary>
		/// Set on the owner by the flag callback and on the server in Update; the countdown ends at
		/// this value plus GameConfig.dyingTime.
		/// </summary>
		private float _timeStartDying;
		private Vector3 _lastBreathingPosition;
		/// <summary>
		/// Set in the flag callback and consumed on the next Update, which unblocks the player and
		/// resets it.
		/// </summary>
		private bool _unblockPlayer;
		private PlayerGaugesHandler _playerGaugeHandler;

		private void Start()
		{
			if(IsOwner)
			{
				if(GameObject.Find("BaseStack") != null)
				{
					var localBaseStack = GameObject.Find("BaseStack");
					_dyingOveraly = localBaseStack.transform.Find("UI/CanvasPlayerView/Dying").GetComponent<Image>();
				}
				CleanOverlay();
			}
			_playerGaugeHandler = GetComponent<PlayerGaugesHandler>();
		}

		public override void OnNetworkSpawn()
		{
			if(IsOwner)
			{
				// Subscribed only on the owner, so the timer, sound, overlay and respawn below run
				// on that client alone.
				_isDying.OnValueChanged += (previous, current) =>
				{
					if(current)
					{
						// Backdates the start so that only 45% of the countdown remains and no
						// sound plays.
						if(_instantDeath.Value) _timeStartDying = GetInstantDeathTime();
						else
						{
							_timeStartDying = Time.time;
							dyingSound.Play();
						}
						_ready.Value = false;
					}
					else
					{
						CleanOverlay();
						dyingSound.volume = 0;
						dyingSound.Stop();
		
						// If the gauges still report dying, each gauge at zero is refilled to the
						// level in its comment and the player respawns with server-side
						// consequences; if recovery ended the dying state, only the overlay and
						// sound are reset.
						if(_playerGaugeHandler.GetPlayerIsDying())
						{
							if(_playerGaugeHandler.GetPlayerThirstValue() < float.Epsilon) _playerGaugeHandler.AddWater(50); //On revient à 50%
							if(_playerGaugeHandler.GetPlayerOxygenValue() < float.Epsilon) _playerGaugeHandler.AddOxygen(20); //On revient à 20%
							if(_playerGaugeHandler.GetPlayerHealthValue() < float.Epsilon) _playerGaugeHandler.AddHealth(30); //On revient à 30%
							
							_unblockPlayer = true;
							DieAndRespawn(true);
						}
						_ready.Value = true;
					}
				};
			}
		}

		private void Update()
		{
			// Only the server starts a countdown, and never while one is running or the owner's
			// ready flag is false.
			if (IsServer && _ready.Value && !_isDying.Value)
			{
				if(_playerGaugeHandler.HasStarted() && _playerGaugeHandler.GetPlayerIsDying())
				{
					_instantDeath.Value = false;
					_isDying.Value = true;
					_timeStartDying = Time.time;
				}
			}

			if(_isDying.Value)
			{
				if(Time.time < (_timeStartDying + GameConfig.dyingTime))
				{
					if(IsOwner)
					{
						// Progress from 0 to 1, scaled by 1.5: with dyingTime 20, alpha reaches 1
						// after about 13.3 seconds and 1.5 at the end; the same value drives the
						// sound volume.
						float newAlpha = Mathf.InverseLerp(_timeStartDying, (_timeStartDying + GameConfig.dyingTime), Time.time) * 1.5f; 
						
						_dyingOveraly.color = new Color(_dyingOveraly.color.r, _dyingOveraly.color.g, _dyingOveraly.color.b, newAlpha);
						
						//Bloquer le joueur 1/10 avant (lockdown)
						if(Time.time + (GameConfig.dyingTime / 10) > (_timeStartDying + GameConfig.dyingTime))
						{
							// Reached in the last tenth of the countdown: with dyingTime 20 and a
							// start at 100, from just after time 118.
							GetComponent<PlayerCanAct>().SetIsDying(true);
						}

						dyingSound.volume = newAlpha;
					}

					//Arreter la mort si tout est revenu a la normale avant la fin
					if (IsServer
					    && _playerGaugeHandler.GetPlayerThirstValue() > float.Epsilon
					    && _playerGaugeHandler.GetPlayerOxygenValue() > float.Epsilon
					    && _playerGaugeHandler.GetPlayerHealthValue() > float.Epsilon)
					{
						// Early recovery needs all three gauges above zero; the owner's callback
						// then resets the overlay without respawning if the gauges no longer
						// report dying.
						_isDying.Value = false;
					}
				}
				else if(IsServer)
				{
					// Time ran out; clearing the flag makes the owner's callback refill gauges and
					// respawn.
					_isDying.Value = false;
				}
			}
			
			if(_unblockPlayer)
			{
				GetComponent<PlayerCanAct>().SetIsDying(false);
				_unblockPlayer = false;
			}
		}

		#region handleConsequences

		[ServerRpc]
		private void HandleDyingConsequencesServerRpc(ServerRpcParams serverRpcParams = default)
		{
			// Runs on the server; the handler's status decides which notification, if any, goes
			// back to the client that sent the RPC.
			var playerConsequence =
				DyingConsequencesHandler.HandleDyingConsequences(GetComponent<PlayerMainController>(),
					GroupsHandler.GetGroupViaId(canisterGroup.id));
			if (playerConsequence != DyingConsequencesHandler.Status.None)
			{
				HandleDyingConsequencesNotificationClientRpc(playerConsequence, NetworkUtils.GetSenderClientParams(serverRpcParams));
			}
		}

		[ClientRpc]
		private void HandleDyingConsequencesNotificationClientRpc(DyingConsequencesHandler.Status status, ClientRpcParams clientRpcParams = default)
		{
			// The IsOwner check limits the message to the owning player's client.
			if (IsOwner) HandleDyingConsequencesNotification(status);
		}

		[ClientRpc]
		private void DieAndRespawnClientRpc(bool handleDyingConsequences, DyingConsequencesHandler.Status status, Vector3 respawnPosition, ClientRpcParams clientRpcParams = default)
		{
			if (IsOwner) DieAndRespawn(handleDyingConsequences, status, respawnPosition);
		}

		private void HandleDyingConsequencesNotification(DyingConsequencesHandler.Status status) {
			if (status == DyingConsequencesHandler.Status.DropItems) {
				Managers.GetManager<BaseHudHandler>().DisplayCursorText("Dying_Info_Drop_Some_Items", 6);
			} else if (status == DyingConsequencesHandler.Status.DropAllItems) {
				Managers.GetManager<BaseHudHandler>().DisplayCursorText("Dying_Info_Lost_All_Items", 6);
			} else if (status == DyingConsequencesHandler.Status.PortalClosed) {
				Managers.GetManager<BaseHudHandler>().DisplayCursorText("Dying_Portal_Closed", 6);
			}
		}

		#endregion
		
		private float GetInstantDeathTime()
		{
			// With dyingTime 20, timeDying is 9 and the returned start is now minus 11, so the
			// countdown begins 55% through.
			var timeDying = (GameConfig.dyingTime * 45 / 100);
			return Time.time - (GameConfig.dyingTime - timeDying);
		}

		public void DieAndRespawn(
			bool handleDyingConsequences = false, 
			DyingConsequencesHandler.Status status = DyingConsequencesHandler.Status.None,
			Vector3 respawnPosition = default) {
			
			// A server call for another client's player forwards all arguments to that owner,
			// where the placement and window closing happen.
			if (IsServer && OwnerClientId != NetworkManager.Singleton.LocalClientId) {
				DieAndRespawnClientRpc(handleDyingConsequences, status, respawnPosition, NetworkUtils.GetSenderClientParams(OwnerClientId));
			} else {
				if (handleDyingConsequences)
				{
					// Consequences are computed on the server, which notifies back; the status
					// argument is not used on this branch.
					HandleDyingConsequencesServerRpc();
				}
				else {
					// Otherwise the given status is shown unless it is None or the game settings
					// turn consequences off.
					if (!(status == DyingConsequencesHandler.Status.None || Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetDyingConsequences() == DataConfig.GameSettingDyingConsequences.NoConsequences)) {
						HandleDyingConsequencesNotification(status);
					}
					if(_playerGaugeHandler.GetPlayerHealthValue() < float.Epsilon) _playerGaugeHandler.AddHealth(30); //On revient à 30%
				}

				// A zero respawnPosition, the default, has a squared length below float.Epsilon
				// and falls back to GetRespawnPosition.
				GetComponent<PlayerMainController>().SetPlayerPlacement(math.lengthsq((float3)respawnPosition) > float.Epsilon ? respawnPosition : GetRespawnPosition(), Quaternion.identity, true);
				Managers.GetManager<WindowsHandler>().CloseAllWindows();
			}
		}

		private void CleanOverlay()
		{
			_dyingOveraly.color = new Color(_dyingOveraly.color.r, _dyingOveraly.color.g, _dyingOveraly.color.b, 0);
		}

		public void SetLastBreathingPosition(GameObject colliderGameObject)
		{
			_lastBreathingPosition = colliderGameObject.GetComponent<Collider>().bounds.center;
		}

		public Vector3 GetRespawnPosition()
		{
			// Vector3.zero means no breathing zone has been recorded yet.
			if (_lastBreathingPosition != Vector3.zero) return _lastBreathingPosition;

			return GetFirstLivablePosition();
		}

		public static Vector3 GetFirstLivablePosition()
		{
			// FindObjectsSortMode.None gives no set order, so with several matching zones any one
			// of them may be chosen.
			foreach (var zone in FindObjectsByType<HomemadeTag>(FindObjectsSortMode.None))
			{
				if ((int)zone.GetHomemadeTag() == 0) // Zone viable
				{
					return zone.gameObject.GetComponent<Collider>().bounds.center;
				}
			}
			
			// Env final !!!
			return new Vector3(835f, 30f, 750f);
		}
	}
}
