/*
 * Maps panel sub-types to their prefab and constructible group through three parallel lists that
 * share one index. Each lookup scans for the first matching sub-type and returns null when none
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace SpaceCraft
{
	public class PanelsResources : MonoBehaviour
	{
		public List<DataConfig.BuildPanelSubType> panelsSubtypes;
		public List<GameObject> panelsGameObjects;
		public List<GroupDataConstructible> panelsGroupItems;

		public GameObject GetPanelGameObject(DataConfig.BuildPanelSubType _subPanelType)
		{
			for (int i = 0; i < panelsSubtypes.Count; i++)
			{
				if (panelsSubtypes[i] == _subPanelType)
				{
					// Assumes panelsGameObjects has an entry at every index used in
					// panelsSubtypes.
					return panelsGameObjects[i];
				}
			}

			return null;
		}

		public GroupConstructible GetPanelGroupConstructible(DataConfig.BuildPanelSubType _subPanelType)
		{
			for (int i = 0; i < panelsSubtypes.Count; i++)
			{
				if (panelsSubtypes[i] == _subPanelType)
				{
					// An entry with no group data is skipped, and the search continues with later
					// entries of the same sub-type. The result is null if the found group is not a
					// GroupConstructible.
					if (panelsGroupItems[i] != null)
						return GroupsHandler.GetGroupViaId(panelsGroupItems[i].id) as GroupConstructible;
				}
			}

			return null;
		}
	}
}
