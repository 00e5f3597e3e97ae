/*
 * Shares the trait catalogue and creates trait world objects over the network.
 * InitAvailableGeneticTraits fills two static lists, one of all traits and one of the lootable
 * ones. The lookup and random-pick methods read those lists, so it has to run before them. Clients
 * request a trait item through a server RPC carrying the serialised trait and an inventory id. The
 * server builds the world object, stamps the trait fields on it and tries to add it to that
 * inventory.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public partial class GeneticTraitHandler : NetworkBehaviour
    {
        public GroupData groupOfGeneticTrait;
        public GroupData groupOfDNASequence;

        public static GeneticTraitHandler Instance;

        /// <summary>
        /// Static, so the lists outlive any single handler instance.
        /// </summary>
        private static List<GeneticTraitData> _availableGeneticsTraits;
        private static List<GeneticTraitData> _availableGeneticsTraitsForLoot;

        public override void OnNetworkSpawn()
        {
            Debug.Log("GeneticTraitHandler: Network Spawn!");
            Instance = this;
        }

        public override void OnDestroy()
        {
            // Clears Instance only if it still points here, so a newer spawned handler is not
            // unset.
            if (Instance == this)
            {
                Instance = null;
            }

            base.OnDestroy();
        }

        public void InitAvailableGeneticTraits(List<GeneticTraitData> geneticTraitDatas)
        {
            _availableGeneticsTraits = geneticTraitDatas;
            // The lootable subset is rebuilt on each call; null entries are left out of it but
            // stay in the full list.
            _availableGeneticsTraitsForLoot = new List<GeneticTraitData>();

            foreach (GeneticTraitData geneticTraitData in _availableGeneticsTraits)
            {
                if (geneticTraitData != null && geneticTraitData.GetCanBeLooted())
                {
                    _availableGeneticsTraitsForLoot.Add(geneticTraitData);
                }
            }
        }

        public GeneticTraitData GetGeneticTraitExtractedFromGroup(Group group)
        {
            foreach(GeneticTraitData geneticTraitData in _availableGeneticsTraits)
            {
                // Matches by group id and returns the first trait found, skipping null entries and
                // traits with no source group.
                if(geneticTraitData != null && geneticTraitData.GetExtractedFromGroup() != null && geneticTraitData.GetExtractedFromGroup().id == group.id)
                {
                    return geneticTraitData;
                }
            }
            
            return null;
        }
        
        public GeneticTraitData GetRandomGeneticTraitWithRarity()
        {
            if(_availableGeneticsTraitsForLoot == null || _availableGeneticsTraitsForLoot.Count == 0)
            {
                return null;
            }

            // Each try picks a trait uniformly, then keeps it when a roll of 0 to 99 is below its
            // loot chance, so picks are weighted by chance. With chances of 10 and 30, the second
            // trait comes up three times as often. A chance of 0 never passes and 100 always does.
            for (int i = 0; i < 1000; i++)
            {
                var traitData = _availableGeneticsTraitsForLoot[Random.Range(0, _availableGeneticsTraitsForLoot.Count)];
                if (traitData.GetCanBeLooted() && Random.Range(0, 100) < traitData.GetLootChance())
                {
                    return traitData;
                }
            }
            
            // After 1000 failed tries the caller gets null, so callers must handle the case where
            // no trait is found.
            return null;
        }

        public List<GeneticTraitData> GetAllAvailableTraits()
        {
            // Returns the stored list itself, so changes made by the caller alter the catalogue.
            return _availableGeneticsTraits;
        }

        public void CreateNewTraitWorldObject(GeneticTraitData geneticTraitData, Inventory destination)
        {
            // Only the trait's value fields and the inventory id cross the network; the server
            // rebuilds everything else.
            CreateNewTraitWorldObjectServerRpc(geneticTraitData.AsSerializedData(), destination.GetId());
        }

        /// <summary>
        /// With RequireOwnership false, any client can invoke this, not only the owner of this
        /// object.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void CreateNewTraitWorldObjectServerRpc(GeneticTraitData.SerializedData geneticTraitData, int inventoryId)
        {
            Inventory destination = InventoriesHandler.Instance.GetInventoryById(inventoryId);
            // An unknown inventory id aborts before anything is created.
            if (destination == null) return;
            WorldObject newTraitWorldObject = CreateNewTraitWorldObject(geneticTraitData);
            InventoriesHandler.Instance.AddItemToInventory(newTraitWorldObject, destination, added =>
            {
                // If the inventory rejects the item, the new object is destroyed so that it is not
                // left outside any inventory.
                if (!added) WorldObjectsHandler.Instance.DestroyWorldObject(newTraitWorldObject);
            });
        }

        public WorldObject CreateNewTraitWorldObject(GeneticTraitData geneticTraitData, bool save = true)
        {
            return CreateNewTraitWorldObject(geneticTraitData.AsSerializedData(), save);
        }
        
        public WorldObject CreateNewTraitWorldObject(GeneticTraitData.SerializedData geneticTraitData, bool save = true)
        {
            // The trait group is resolved by id, and save is forwarded so that callers can create
            // an unsaved object.
            var newTraitWorldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId(groupOfGeneticTrait.id),0, null, save);
            SetWorldObjectValuesForAGivenGeneticTrait(newTraitWorldObject, geneticTraitData);
            return newTraitWorldObject;
        }

        public void SetWorldObjectValuesForAGivenGeneticTrait(WorldObject worldObject, GeneticTraitData.SerializedData geneticTraitData)
        {
            worldObject.SetGeneticTraitType(geneticTraitData.traitType);
            worldObject.SetColor(geneticTraitData.traitColor);
            worldObject.SetGeneticTraitValue(geneticTraitData.traitValue);
        }
        
        public Group GetGroupOfGeneticTrait()
        {
            return GroupsHandler.GetGroupViaId(groupOfGeneticTrait.id);
        }
        
        public Group GetGroupOfDnaSequence()
        {
            return GroupsHandler.GetGroupViaId(groupOfDNASequence.id);
        }

        /// <summary>
        /// Searches the sequence's linked inventory and returns the first trait of the requested
        /// type. Returns null when the inventory is missing or holds no such trait.
        /// </summary>
        public WorldObject GetTraitFromSequence(WorldObject sequence, DataConfig.GeneticTraitType traitType)
        {
            var linkedInventory = InventoriesHandler.Instance.GetInventoryById(sequence.GetLinkedInventoryId());
            if (linkedInventory != null)
            {
                foreach (var worldObject in linkedInventory.GetInsideWorldObjects())
                {
                    if (worldObject.GetGeneticTraitType() == traitType)
                    {
                        return worldObject;
                    }
                }
            }
            
            return null;
        }
    }
}
