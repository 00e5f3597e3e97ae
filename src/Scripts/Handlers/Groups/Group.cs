/*
 * Builds the runtime description of a group from its GroupData asset. The constructor copies the
 * data's icon, prefab, inventory sizes, trade settings and unlock rules into fields, and derived
 * classes add item or constructible details on top. Each group is keyed by stableHashCode, which
 * GroupsHandler indexes and network messages send instead of the id string. The recipe does not
 * come from the data and is attached afterwards through SetRecipe. Two nested structs pair a group
 * hash with a count or an energy figure in a form that is copied byte for byte over the network.
 */
using System.Collections.Generic;
using static SpaceCraft.DataConfig;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;

namespace SpaceCraft
{
    public class Group
    {
        private Sprite _image;
        private Recipe _recipe;
        private GameObject _associatedGameObject;
        private UnlockingInfos _unlockingInfos;
        private int _inventorySize;
        private List<int> _secondaryInventoriesSize;
        private bool _hideInCrafter;
        private TradeCategory _tradeCategory;
        private int _tradeValue;
        private GroupData _groupData;
        private bool _lootRecipeOnDeconstruct;
        public string id { get; set; }
        /// <summary>
        /// Computed once from id in the constructor. Assigning id later does not update it, so hash
        /// lookups keep matching the original id.
        /// </summary>
        public int stableHashCode { get; private set; }

        protected Group(GroupData groupData)
        {
            _groupData = groupData;
            id                       = groupData.id;
            stableHashCode           = id.GetStableHashCode();
            _associatedGameObject    = groupData.associatedGameObject;
            _image                   = groupData.icon;
            // A stage-based unlock takes precedence. Only when terraformStageUnlock is null does
            // the group unlock from a world-unit type reaching unlockingValue.
            _unlockingInfos          = (groupData.terraformStageUnlock != null) 
                                       ? new UnlockingInfos(groupData.terraformStageUnlock) 
                                    : new UnlockingInfos(groupData.unlockingWorldUnit, groupData.unlockingValue);
            
            // The blueprint flag is set only when an UnlockingHandler manager exists at
            // construction time. Otherwise the UnlockingInfos keeps whatever its constructor set.
            if(Managers.GetManager<UnlockingHandler>() != null)
                _unlockingInfos.SetIsUnlockedViaBlueprint(Managers.GetManager<UnlockingHandler>().GetHasToBeUnlockedViaBlueplrint(
                                                              groupData));
            _inventorySize           = groupData.inventorySize;
            _secondaryInventoriesSize= groupData.secondaryInventoriesSize;
            _hideInCrafter           = groupData.hideInCrafter;
            _tradeCategory           = groupData.tradeCategory;
            _tradeValue              = groupData.tradeValue;
            _lootRecipeOnDeconstruct = groupData.lootRecipeOnDeconstruct;
        }
        
        public GroupData GetGroupData()
        {
            return _groupData;
        }
        
        public Sprite GetImage()
        {
            return _image;
        }

        public string GetId()
        {
            return id;
        }

        public GameObject GetAssociatedGameObject()
        {
            return _associatedGameObject;
        }
        
        /// <summary>
        /// Null until SetRecipe has been called for this group.
        /// </summary>
        public Recipe GetRecipe()
        {
            return _recipe;
        }

        public UnlockingInfos GetUnlockingInfos()
        {
            return _unlockingInfos;
        }

        public int GetInventorySize()
        {
            return _inventorySize;
        }

        public List<int> GetSecondaryInventoriesSize()
        {
            return _secondaryInventoriesSize;
        }

        /// <summary>
        /// Reads the replicated unlock list, so it answers on any peer. It needs
        /// UnlockedGroupsHandler.Instance, which is assigned only once that handler has spawned on
        /// the network.
        /// </summary>
        public bool GetIsGloballyUnlocked()
        {
            return UnlockedGroupsHandler.Instance.IsGloballyUnlocked(this);
        }

        public bool GetHideInCrafter()
        {
            return _hideInCrafter;
        }

        public TradeCategory GetTradeCategory()
        {
            return _tradeCategory;
        }

        public int GetTradeValue()
        {
            return _tradeValue;
        }

        public bool GetLootRecipeOnDeconstruct()
        {
            return _lootRecipeOnDeconstruct;
        }

        public void SetRecipe(Recipe recipe)
        {
            _recipe = recipe;
        }

        public virtual bool GetCanConsume()
        {
            return false;
        }

        public virtual bool GetCanUse()
        {
            return false;
        }

        /// <summary>
        /// Pairs a group hash with a quantity. INetworkSerializeByMemcpy sends it as raw bytes, so
        /// its fields must stay unmanaged value types.
        /// </summary>
        public struct GroupCountData : System.IEquatable<GroupCountData>, INetworkSerializeByMemcpy
        {
            public int hashCode;
            public int count;

            public GroupCountData(int hashCode)
            {
                this.hashCode = hashCode;
                count = 1;
            }

            /// <summary>
            /// Equality and GetHashCode look at hashCode only, so entries for the same group with
            /// counts 1 and 5 compare equal.
            /// </summary>
            public bool Equals(GroupCountData other)
            {
                return hashCode == other.hashCode;
            }

            public static implicit operator int(GroupCountData e)
            {
                return e.hashCode;
            }

            /// <summary>
            /// Lets a bare hash stand in for an entry, with its count starting at 1.
            /// </summary>
            public static implicit operator GroupCountData(int e)
            {
                return new GroupCountData { hashCode = e, count = 1 };
            }

            public override int GetHashCode()
            {
                return hashCode;
            }
        }

        /// <summary>
        /// Pairs a group hash with an energy generation value and a count, serialized the same
        /// byte-copy way as GroupCountData. Equals compares the hash only.
        /// </summary>
        public struct EnergyGroupData : System.IEquatable<EnergyGroupData>, INetworkSerializeByMemcpy
        {
            public int hashCode;
            public float generation;
            public int number;

            public EnergyGroupData(Group group, float generation)
            {
                hashCode = group.stableHashCode;
                this.generation = generation;
                number = 1;
            }

            public bool Equals(EnergyGroupData other)
            {
                return hashCode == other.hashCode;
            }

            public static implicit operator int(EnergyGroupData e)
            {
                return e.hashCode;
            }

            /// <summary>
            /// The constructor sets number to 1, but a value built from an int has generation 0 and
            /// number 0.
            /// </summary>
            public static implicit operator EnergyGroupData(int e)
            {
                return new EnergyGroupData { hashCode = e };
            }
        }
    }
}
