using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A class to replace PetEvent as events cannot be associated to a Rpc
    /// </summary>
    public class PetProxy : NetworkBehaviour
    {
        [SerializeField]
        private float _petDelay = 30f;

        #region Public

        /// <summary>
        /// Ask the server for dropping an object
        /// </summary>
        public void ActionPet()
        {
            // Any client can call this because RequireOwnership is false. The server applies the
            // delay per WorldObject.
            ActionPetServerRpc();
        }
        #endregion

        #region RPC

        /// <summary>
        /// The server fires the Pet event
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void ActionPetServerRpc(ServerRpcParams serverParams = default)
        {
            WorldObject worldObject = GetComponent<WorldObjectAssociated>().GetWorldObject();

            // Check pet time
            if (worldObject.GetPetTime() == 0 || Time.time - worldObject.GetPetTime() > _petDelay)
            {
                // If dead, no more drop, game will erase it automatically
                if (worldObject.GetHunger() < 0)
                    return;


                // The pet time is stamped only after the hunger check, so a dead pet never starts
                // the delay. An empty inventory still starts it.
                worldObject.SetPetTime(Time.time);


                // Get the list of resources inside the storage and give the same type of resource (no need to check for number in the inventory)
                Inventory inventory = InventoriesHandler.Instance.GetInventoryById(worldObject.GetLinkedInventoryId());

                // The copied trait comes from the pet's linked inventory, so nothing can be given
                // when that inventory is empty.
                if (inventory.GetInsideWorldObjects().Count == 0)
                    return;

                WorldObject newTraitWorldObject = null;

                // Creates a new WorldObject of the same group, copying the trait type, color and
                // value of a random item from the linked inventory.
                void CopyExistingTrait()
                {
                    WorldObject worldObject = inventory.GetInsideWorldObjects()[Random.Range(0, inventory.GetInsideWorldObjects().Count)];
                    newTraitWorldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(worldObject.GetGroup(), 0, null, true);
                    newTraitWorldObject.SetGeneticTraitType(worldObject.GetGeneticTraitType());
                    newTraitWorldObject.SetColor(worldObject.GetColor());
                    newTraitWorldObject.SetGeneticTraitValue(worldObject.GetGeneticTraitValue());
                }

                // 70% chance of duping an existing trait
                if (Random.Range(0, 100) <= 70)
                {
                    // Random.Range(0, 100) on ints returns 0 to 99, so this branch is taken for
                    // values 0 to 70, which is 71 out of 100.
                    CopyExistingTrait();
                }
                else
                {
                    // Else, 100 - 70 = 30 chance of getting a random trait of a random level


                    GeneticTraitData geneticTrait = GeneticTraitHandler.Instance.GetRandomGeneticTraitWithRarity();

                    // genetic trait got deleted by the server but not the client yet
                    if (geneticTrait == null)
                    {
                        // Falling back to a copy means a pet always yields an item while the
                        // inventory is not empty.
                        CopyExistingTrait();
                    }
                    else
                    {

                        // get a random list of gentrait value possible for that trait
                        // https: //learn.unity.com/tutorial/values-and-randomization#5c8822b8edbc2a1ed4fd30e2
                        newTraitWorldObject = GeneticTraitHandler.Instance.CreateNewTraitWorldObject(geneticTrait, true);
                    }
                }

                // The reward goes to the player controller owned by the client that sent the
                // request.
                PlayerMainController playerController = Managers.GetManager<PlayersManager>().GetOwnedPlayerController(serverParams.Receive.SenderClientId);
                if (playerController != null)
                {
                    Inventory backpackInventory = playerController.GetPlayerBackpack().GetInventory();
                    // If the backpack is full, the item is dropped 2 units above the pet instead
                    // of being added to the backpack.
                    bool dropped = backpackInventory.IsFull();
                    if (dropped)
                    {
                        WorldObjectsHandler.Instance.DropOnFloor(newTraitWorldObject, transform.position + Vector3.up * 2f);
                    }
                    else
                        InventoriesHandler.Instance.AddItemToInventory(newTraitWorldObject, backpackInventory);
                    // Only the requesting client is notified. The group hash is sent so it can
                    // show the right name and icon.
                    ActionPetClientRpc(dropped, newTraitWorldObject.GetGroup().stableHashCode, NetworkUtils.GetSenderClientParams(serverParams));
                }
            }
        }

        [ClientRpc]
        private void ActionPetClientRpc(bool dropped, int groupHash, ClientRpcParams clientParams = default)
        {
            // You are the client, show information
            InformationsDisplayer informationsDisplayer = Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer();

            float iconSize = 2.5f;

            Group group = GroupsHandler.GetGroupFromHash(groupHash);

            if (dropped)
                informationsDisplayer.AddInformation(iconSize, Readable.GetGroupName(group), DataConfig.UiInformationsType.DropOnFloor, group.GetImage());
            else
                informationsDisplayer.AddInformation(iconSize, Readable.GetGroupName(group), DataConfig.UiInformationsType.InInventory, group.GetImage());
        }
        #endregion
    }
}
