/*
 * A fixed-size player record that Netcode copies byte for byte; Equals compares all seven fields
 * one by one, so any single change makes two records unequal.
 */
using System;
using Unity.Collections;
using Unity.Netcode;

namespace SpaceCraft
{
    // What every client knows of each connected player (shared in PlayersDataManager's network list).
    public struct PlayerData : IEquatable<PlayerData>, INetworkSerializeByMemcpy
    {
        public ulong id;
        /// <summary>
        /// Fixed-size string, so the struct holds no reference and can be copied as raw bytes; a
        /// longer name cannot fit.
        /// </summary>
        public FixedString128Bytes name;
        public short lightTier;
        public bool lightActivated;
        public short backpackTier;
        public short jetpackTier;
        public short skinIndex;

        public bool Equals(PlayerData other)
        {
            return id == other.id && name.Equals(other.name) && lightTier == other.lightTier && lightActivated == other.lightActivated
                && backpackTier == other.backpackTier && jetpackTier == other.jetpackTier && skinIndex == other.skinIndex;
        }
    }
}
