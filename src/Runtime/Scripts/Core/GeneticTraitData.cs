/*
 * Defines a trait asset created from the editor menu. It holds the trait's type, colour and value,
 * the group that yields it in the DNA extractor, and whether and how often it can be looted.
 * AsSerializedData copies the three identity fields into a struct that the networking layer sends
 * as raw bytes, and trait world objects are built from that struct.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "GeneticTraitData", menuName = "Planet Crafter/GeneticTraitData", order = 0)]
    public class GeneticTraitData : ScriptableObject
    {
        public DataConfig.GeneticTraitType traitType;
        public Color traitColor;
        public int traitValue;
        
        [Tooltip("Group that will give this trait in the dna extractor")]
        public GroupData extractedFromGroup;
        
        [Tooltip("Can be looted in inventory from scene")]
        public bool canBeLooted;
        [Tooltip("Chance from 0 to 100% to be looted")]
        public int lootChance;

        public DataConfig.GeneticTraitType GetGeneticTraitType() => traitType;

        // Full black == not defined
        public Color GetTraitColor() => traitColor;

        // 0 == not defined
        public int GetTraitValue() => traitValue;

        public GroupData GetExtractedFromGroup() => extractedFromGroup;

        public bool GetCanBeLooted() => canBeLooted;

        public int GetLootChance() => lootChance;

        /// <summary>
        /// The group reference and loot settings are dropped; a receiver gets only what is needed
        /// to set up a trait world object.
        /// </summary>
        public SerializedData AsSerializedData()
        {
            return new SerializedData
            {
                traitType = traitType,
                traitColor = traitColor,
                traitValue = traitValue
            };
        }

        /// <summary>
        /// Memcpy serialisation copies the struct's bytes as they are, so it must hold only
        /// unmanaged value fields. A reference such as GroupData cannot be included.
        /// </summary>
        public struct SerializedData: INetworkSerializeByMemcpy
        {
            public DataConfig.GeneticTraitType traitType;
            public Color traitColor;
            public int traitValue;
        }
    }
}
