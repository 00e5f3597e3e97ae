/*
 * Networked building panel (wall or floor) whose visible model is rebuilt from a prefab chosen by
 * its sub-type. The sub-type is a server-written network variable. Clients request changes through
 * a server RPC; changes requested before spawn are queued and sent in OnNetworkSpawn. Every value
 * change calls SetPanel, which replaces the child model and sets the deconstruct component and
 * layer. A local override shows a preview sub-type on one client without touching the network
 * value. Neighbour lookup casts a ray sideways to find an aligned panel of the same type, used to
 * turn wall pairs into corridors and back.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;

namespace SpaceCraft
{
	public partial class Panel : NetworkBehaviour
	{
		public DataConfig.BuildPanelType panelType;
		public DataConfig.BuildPanelSubType subPanelType;
		
		/// <summary>
		/// When not None, this overrides the network sub-type on this client only. It is used for
		/// previews.
		/// </summary>
		private DataConfig.BuildPanelSubType _localPanelType = DataConfig.BuildPanelSubType.None;
		/// <summary>
		/// Shared by all panels as a raycast buffer. A cast keeps at most 1024 hits.
		/// </summary>
		private static RaycastHit[] _castBuffer = new RaycastHit[1024];
		private NetworkVariable<DataConfig.BuildPanelSubType> _currentSubPanelType;
		private WorldObjectAssociated _worldObjectAssociated;
		private PanelsResources _panelsResources;
		/// <summary>
		/// The value itself carries no meaning. Each dissolve request flips it, so OnValueChanged
		/// fires and every peer plays the construction dissolve.
		/// </summary>
		private NetworkVariable<bool> _disolveOnSwitch = new NetworkVariable<bool>(default, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
		private List<DataConfig.BuildPanelSubType> _deconstructiblePanelsType;
		private System.Action _onNetworkSpawn;
		public bool isCeiling = false;

		void Awake()
		{
			// Created in Awake so its starting value is the serialized subPanelType.
			_currentSubPanelType = new NetworkVariable<DataConfig.BuildPanelSubType>(subPanelType, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
			// Only these sub-types get ActionPanelDeconstruct and the deconstruction layer.
			_deconstructiblePanelsType = new List<DataConfig.BuildPanelSubType>
			{
				DataConfig.BuildPanelSubType.WallGlass,
				DataConfig.BuildPanelSubType.WallDoor,
				DataConfig.BuildPanelSubType.FloorGlass,
				DataConfig.BuildPanelSubType.WallInside
			};

			SetPanel();
			_currentSubPanelType.OnValueChanged += (DataConfig.BuildPanelSubType previous, DataConfig.BuildPanelSubType current) => { SetPanel(); };
			_disolveOnSwitch.OnValueChanged += (bool previous, bool current) => { gameObject.AddComponent<GhostFx>().StartConstructionDisolveAnimation(); };
		}


		public override void OnNetworkSpawn()
		{
			// The value received on spawn can differ from the serialized one. When it does, the
			// model is rebuilt to match.
			if (_currentSubPanelType.Value != subPanelType)
			{
				SetPanel();
			}
			// Sends the change requests that ChangePanel queued before spawn, then clears the
			// queue so they are sent only once.
			_onNetworkSpawn?.Invoke();
			_onNetworkSpawn = null;
		}

		void SetPanel()
		{
			if (_panelsResources == null)
			{
				_panelsResources = Managers.GetManager<PanelsResources>();
			}

			// Uses the local override when one is set, otherwise the networked sub-type.
			DataConfig.BuildPanelSubType t = _localPanelType == DataConfig.BuildPanelSubType.None ? _currentSubPanelType.Value : _localPanelType;
			GameObject panelToSet = _panelsResources.GetPanelGameObject(t);

			// Removes the previous model before the new prefab is parented at zero offset.
			GameObjects.DestroyAllChildren(gameObject);

			GameObject tmp = Instantiate(panelToSet);
			tmp.transform.SetParent(gameObject.transform);
			tmp.transform.localPosition = new Vector3(0, 0, 0);
			tmp.transform.localRotation = Quaternion.identity;

			_worldObjectAssociated = GetComponentInParent<WorldObjectAssociated>();

			// The deconstruct component is always removed and the layer reset, then both are set
			// again only for deconstructible sub-types.
			Destroy(gameObject.GetComponent<ActionPanelDeconstruct>());
			gameObject.layer = LayerMask.NameToLayer(GameConfig.layerPanelName);
			if (_deconstructiblePanelsType.Contains(t))
			{
				gameObject.AddComponent<ActionPanelDeconstruct>();
				gameObject.layer = LayerMask.NameToLayer(GameConfig.layerDeconstructionName);
			}
		}

		public void ChangePanel(DataConfig.BuildPanelSubType subPanelType, bool refreshIds = false, bool disolve = false)
		{
			if (IsSpawned)
			{
				ChangePanelServerRpc(subPanelType, refreshIds, disolve);
			}
			else
			{
				// Not spawned yet, so the request waits in _onNetworkSpawn. Several calls queue up
				// in order.
				_onNetworkSpawn += () =>
				{
					ChangePanelServerRpc(subPanelType, refreshIds, disolve);
				};
			}
		}

		/// <summary>
		/// RequireOwnership = false lets any client send the request, not only the owner.
		/// </summary>
		[ServerRpc(RequireOwnership = false)]
		private void ChangePanelServerRpc(DataConfig.BuildPanelSubType subPanelType, bool refreshIds, bool disolve)
		{
			_currentSubPanelType.Value = subPanelType;
			// Flipping the flag makes OnValueChanged fire on every peer, even when the same
			// request repeats.
			if (disolve) _disolveOnSwitch.Value = !_disolveOnSwitch.Value;
			if (refreshIds && GetWorldObjectAssociated() != null) GetWorldObjectAssociated().RefreshPanelsId();
		}

		public void ChangePanelLocally(DataConfig.BuildPanelSubType subPanelType)
		{
			_localPanelType = subPanelType;
			SetPanel();
		}

		public void CancelLocalPanel()
		{
			_localPanelType = DataConfig.BuildPanelSubType.None;
			SetPanel();
		}

		public DataConfig.BuildPanelType GetPanelType()
		{
			return panelType;
		}

		public DataConfig.BuildPanelSubType GetSubPanelType()
		{
			return _currentSubPanelType.Value;
		}

		public GroupConstructible GetPanelGroupConstructible()
		{
			return _panelsResources.GetPanelGroupConstructible(_currentSubPanelType.Value);
		}

		public WorldObjectAssociated GetWorldObjectAssociated()
		{
			if (_worldObjectAssociated == null)
			{
				_worldObjectAssociated = GetComponentInParent<WorldObjectAssociated>();
			}

			return _worldObjectAssociated;
		}

		/// <summary>
		/// Returns the first panel of the same type found in the hit buffer. Without forceAligned,
		/// any such panel is returned.
		/// </summary>
		public Panel GetContingousPanels(float distanceToDetect, bool forceAligned = true)
		{
			// Walls look along their local left, floors along their local down.
			Vector3 side = panelType == DataConfig.BuildPanelType.Wall ? transform.right * -1 : transform.up * -1;
			Ray ray = new Ray(BoundsHelper.GetBoundsOfChildren(gameObject).center, side);

			if (panelType == DataConfig.BuildPanelType.Floor)
			{
				// Subtracting (0, -5, 0) moves the floor ray's origin 5 units above the bounds
				// centre.
				ray = new Ray(BoundsHelper.GetBoundsOfChildren(gameObject).center - new Vector3(0, -5f, 0), side);
			}

			int hits = Physics.RaycastNonAlloc(ray, _castBuffer, distanceToDetect);

			for (var i = 0; i < hits; i++)
			{
				RaycastHit hit = _castBuffer[i];

				Panel panel = hit.collider.gameObject.GetComponent<Panel>();
				if (panel != null)
				{
					if (panel != this)
					{
						if(panel.GetPanelType() == GetPanelType())
						{
							Vector3 thisCenter = GetBoundsOfPanel(gameObject).center;
							Vector3 otherCenter = GetBoundsOfPanel(panel.gameObject).center;
							// Counts axes whose centres differ by less than 0.25. For example,
							// centres (0, 1, 0) and (4, 1.1, 0) match on y and z. That makes 2, so
							// the panel counts as aligned.
							int alignedOnNumberOfAxis = 0;
							float eps = 0.25f;
							if (math.abs(thisCenter.x - otherCenter.x) < eps)
							{
								alignedOnNumberOfAxis++;
							}

							if (math.abs(thisCenter.y - otherCenter.y) < eps)
							{
								alignedOnNumberOfAxis++;
							}
							if (math.abs(thisCenter.z - otherCenter.z) < eps)
							{
								alignedOnNumberOfAxis++;
							}
							if (alignedOnNumberOfAxis >= 2 || !forceAligned)
							{
								return panel;
							}
						}
					}
				}
			}

			return null;
		}

		public void ChangePanelAndContigousPanel()
		{
			// Only wall panels change. This panel and its neighbour both become WallCorridor, and
			// panel ids are refreshed.
			Panel panelContiguCeiling = GetContingousPanels(2f);
			if (panelContiguCeiling != null)
			{
				if (panelType == DataConfig.BuildPanelType.Wall)
				{
					ChangePanel(DataConfig.BuildPanelSubType.WallCorridor, true);
					panelContiguCeiling.ChangePanel(DataConfig.BuildPanelSubType.WallCorridor, true);
				}
			}
		}

		public void ResetContigousPanel()
		{
			// Resets only the neighbour, to the plain sub-type for its type. This panel is left
			// unchanged.
			Panel panelContiguCeiling = GetContingousPanels(2f);
			if (panelContiguCeiling != null)
			{
				if (panelContiguCeiling.GetPanelType() == DataConfig.BuildPanelType.Wall)
				{
					panelContiguCeiling.ChangePanel(DataConfig.BuildPanelSubType.WallPlain, true);
				}
				else if (panelContiguCeiling.GetPanelType() == DataConfig.BuildPanelType.Floor)
				{
					panelContiguCeiling.ChangePanel(DataConfig.BuildPanelSubType.FloorPlain, true);
				}
			}
		}

		public bool GetIsCeiling()
		{
			return isCeiling;
		}

		public static Bounds GetBoundsOfPanel(GameObject gameObject)
		{
			// Children with IgnoreForPanelBounds are left out, so they do not shift the centre
			// used for alignment.
			return BoundsHelper.GetBoundsOfChildren(gameObject, current =>
			{
				return !current.TryGetComponent<IgnoreForPanelBounds>(out _);
			});
		}
	}
}
