/*
 * Builds Netcode ClientRpcParams target lists and picks the client nearest a point. Every
 * targeting method writes into one of two persistent native buffers shared by all callers,
 * allocated when the runtime loads and disposed when the application quits. The returned params
 * point at that shared storage, so they must be used before the next call to any targeting method
 * overwrites it. Connected client ids come from NetworkManager.Singleton; range and nearest
 * queries use PlayersManager's player controllers and their OwnerClientId.
 */
using Unity.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using static UnityEngine.Debug;

namespace SpaceCraft
{
	public static class NetworkUtils
	{
		private static NativeArray<ulong> _singleClient;
		private static NativeList<ulong> _clients;

		/// <summary>
		/// Runs once at runtime load, so both buffers exist before any RPC code asks for targets.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		private static void OnStart()
		{
			Application.quitting += OnDestroy;

			_singleClient = new NativeArray<ulong>(1, Allocator.Persistent);
			// 256 is only the starting capacity; Add grows the list if more clients match.
			_clients = new NativeList<ulong>(256, Allocator.Persistent);
		}

		private static void OnDestroy()
		{
			_singleClient.Dispose();
			_clients.Dispose();

			Application.quitting -= OnDestroy;
		}

		/// <summary>
		/// Targets only the client that sent the incoming server RPC, by writing its id into the
		/// one-element buffer.
		/// </summary>
		public static ClientRpcParams GetSenderClientParams(ServerRpcParams serverRpcParams)
		{
			_singleClient[0] = serverRpcParams.Receive.SenderClientId;

			return new ClientRpcParams()
			{
				Send = new ClientRpcSendParams()
				{
					TargetClientIdsNativeArray = _singleClient
				}
			};
		}

		public static ClientRpcParams GetSenderClientParams(ulong clientId)
		{
			_singleClient[0] = clientId;

			return new ClientRpcParams()
			{
				Send = new ClientRpcSendParams()
				{
					TargetClientIdsNativeArray = _singleClient
				}
			};
		}

		/// <summary>
		/// Rebuilds the shared list from every connected client id except senderId; with only the
		/// sender connected the list comes back empty.
		/// </summary>
		public static ClientRpcParams GetAllButSenderClientParams(ulong senderId)
		{
			_clients.Clear();

			foreach (var id in NetworkManager.Singleton.ConnectedClientsIds)
			{
				ulong t_id = id;

				if (t_id != senderId)
					_clients.Add(t_id);
			}

			return new ClientRpcParams()
			{
				Send = new ClientRpcSendParams()
				{
					TargetClientIdsNativeArray = _clients.AsArray()
				}
			};
		}

		public static ClientRpcParams GetAllButSenderClientParams(ServerRpcParams serverRpcParams, NetworkObject netObject = null)
		{
			_clients.Clear();

			foreach (var id in NetworkManager.Singleton.ConnectedClientsIds)
			{
				ulong t_id = id;

				// With no netObject given, the visibility test is skipped and every other
				// connected client is kept.
				if (t_id != serverRpcParams.Receive.SenderClientId && (netObject == null || netObject.IsNetworkVisibleTo(t_id)))
					_clients.Add(t_id);
			}

			return new ClientRpcParams()
			{
				Send = new ClientRpcSendParams()
				{
					TargetClientIdsNativeArray = _clients.AsArray()
				}
			};
		}

		/// <summary>
		/// Collects owners of player controllers within range of origin, or of the sender's own
		/// controller when origin is null, excluding that sender controller.
		/// </summary>
		public static ClientRpcParams GetAllButSenderClientParamsInRange(float range, ServerRpcParams serverRpcParams, GameObject origin = null)
		{
			var playersManager = Managers.GetManager<PlayersManager>();
			var senderPlayer = playersManager.GetOwnedPlayerController(serverRpcParams.Receive.SenderClientId);
			var checkOrigin = origin == null ? senderPlayer.transform.position : origin.transform.position;
			var players = playersManager.playersControllers;

			_clients.Clear();

			foreach (var player in players)
			{
				// Squared distances avoid a square root: range 10 compares against 100, and a
				// player exactly at the range is left out.
				if (player != null && player != senderPlayer && math.distancesq(checkOrigin, player.transform.position) < range * range)
					_clients.Add(player.OwnerClientId);
			}

			return new ClientRpcParams
			{
				Send = new ClientRpcSendParams
				{
					TargetClientIdsNativeArray = _clients.AsArray()
				}
			};
		}

		/// <summary>
		/// Linear scan over spawned player controllers using squared distance. With no spawned
		/// player the result is 0, the same value returned when the client with id 0 owns the
		/// nearest player.
		/// </summary>
		public static ulong GetNearestClientId(Vector3 position)
		{
			var players = Managers.GetManager<PlayersManager>().playersControllers;
			var closestDistance = float.MaxValue;
			ulong closestClientId = 0;

			foreach (var player in players)
			{
				if (player == null || !player.IsSpawned)
					continue;

				var distance = math.distancesq(position, player.transform.position);

				if (distance < closestDistance)
				{
					closestClientId = player.OwnerClientId;
					closestDistance = distance;
				}
			}

			return closestClientId;
		}
	}
}
