using SpaceCraft.Host;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // The performance managers switch far things by the player's distance: a far decoration
    // (PerformancerDisableIfFarAway) is off and comes back on when the player gets near; a far terrain tile is drawn coarser.
    public class PerformanceCullingTests
    {
        [Fact]
        public void FarPerformancerIsSwitchedOffAndBackOnWhenThePlayerComesNear()
        {
            using GameSession game = GameSession.Start("j43");
            // Inactive objects are included because the rock may already be off when it is looked
            // for.
            GameObject rock = System.Array.Find(Object.FindObjectsByType<PerformancerDisableIfFarAway>(FindObjectsInactive.Include, FindObjectsSortMode.None), p => p.name == "FarRock").gameObject;
            Assert.True(game.RunUntil(() => !rock.activeSelf, 5f), "the far rock stays on");

            Terrain near = GameObject.Find("TerrainSpawn").GetComponent<Terrain>();
            Terrain far = GameObject.Find("TerrainFar").GetComponent<Terrain>();
            // A higher pixel error means the far tile is drawn coarser than the one at the spawn.
            Assert.True(game.RunUntil(() => far.heightmapPixelError > near.heightmapPixelError, 5f));

            // Placed 10 m from the rock, which must be near enough to switch it back on.
            game.Player.SetPlayerPlacement(PlanetSceneBuilder.FarRockPosition + new Vector3(-10, 0, 0), Quaternion.identity, true);
            Assert.True(game.RunUntil(() => rock.activeSelf, 5f), "the rock stays off with the player 10 m away");
            Assert.Empty(game.Exceptions);
        }
    }
}
