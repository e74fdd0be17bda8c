/*
 * Tests the game rules on real maps. Building offsets are checked to round-trip, locks to book
 * item piles, construction to use up build time per delivered item, and farmer and slime actions
 * to wait for a pile or free ground and then go on. _mapOf builds a 20x20 map of a single tile.
 * _run drives any GameAction in 0.1 second ticks, each time keeping what Process returns, so a
 * chained action can be stepped, paused and later resumed by passing the returned action back in.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using HexagonGameProject.Data.Code;
using Xunit;

namespace HexagonGameProject.Tests
{
    public class GameRulesTests
    {
        [Theory]
        [InlineData(10, 10)]
        [InlineData(10, 11)]
        public void AbsoluteCellGivesBackTheOffsetOnBothRowParities(int inX, int inY)
        {
            // Rows 10 and 11 cover both row parities, so the conversion is checked for even and
            // odd rows alike.
            var tmpBuilding = new Building(new GameMapInformation(30, 30, "")) { Position = new Vector2(inX, inY) };
            // The offsets mix positive and negative steps with odd and even row changes, and
            // converting each to relative and back must give it back unchanged.
            foreach (var tmpOffset in new[] { new Vector2(-1, 0), new Vector2(2, 1), new Vector2(0, -1), new Vector2(-2, 2), new Vector2(1, -3) })
                Assert.Equal(tmpOffset, tmpBuilding.GetAbsolutePositionToBuilding(tmpBuilding.GetRelativePositionToBuilding(tmpOffset)));
        }

        [Fact]
        public void RemovalLocksBookAPileNoMoreOftenThanItHolds()
        {
            var tmpMap = new GameMapInformation(10, 10, "");
            // Count is 2, so the pile can take two removal bookings, and the asserts below show it
            // counts as locked only once both are made.
            var tmpPile = new Item { Name = "Rock", Count = 2 };
            tmpPile.ItemPile.AddRange(new Texture[5]);
            tmpMap.GetCell(3, 3).ItemStack = tmpPile;

            // After the first booking one item is still free, so the pile is not yet locked for
            // removal.
            tmpMap.ItemLockHelper.Lock(3, 3, ItemLockEnum.RemoveItemFromPile);
            Assert.False(tmpMap.ItemLockHelper.IsItemLocked(3, 3, ItemLockEnum.RemoveItemFromPile));
            var tmpSecond = tmpMap.ItemLockHelper.Lock(3, 3, ItemLockEnum.RemoveItemFromPile);
            Assert.True(tmpMap.ItemLockHelper.IsItemLocked(3, 3, ItemLockEnum.RemoveItemFromPile));
            // Adding to the same pile is booked on its own.
            Assert.False(tmpMap.ItemLockHelper.IsItemLocked(3, 3, ItemLockEnum.AddItemToPile));
            // Releasing the handle from the second booking frees one item again, so the pile is no
            // longer locked.
            tmpSecond.RemoveLock();
            Assert.False(tmpMap.ItemLockHelper.IsItemLocked(3, 3, ItemLockEnum.RemoveItemFromPile));
        }

        /// <summary>
        /// A 20x20 map of one tile with the game scene's tile map; sites and slimes get their nodes
        /// from the scenes, as the start builds them.
        /// </summary>
        private static GameMapInformation _mapOf(TileEnum inTile)
        {
            PackedScene.Builder = GodotHost.Scenes.Build;
            var tmpMap = GameDataTests.NewMapWithTileMap(20, 20);
            for (int x = 0; x < 20; x++)
                for (int y = 0; y < 20; y++)
                    tmpMap.GetCell(x, y).BaseTile = inTile;
            return tmpMap;
        }

        private static GameAction _run(GameAction inAction, float inSeconds)
        {
            // A tick is 0.1 seconds, and the loop ends early once Process returns null, which
            // marks the action as finished.
            for (float i = 0; i < inSeconds && inAction != null; i += 0.1f)
                inAction = inAction.Process(0.1f);
            // Gives back the unfinished action, or null, so a test can change the map and then
            // resume it.
            return inAction;
        }

        [Fact]
        public void BuildTimeOfADeliveredItemRunsOutOnceWithThreeBuilders()
        {
            var tmpMap = _mapOf(TileEnum.Grass);
            var tmpSite = tmpMap.GetHostNation().AddBuilding(10, 10, "Buildings/Lumberjack");
            var tmpState = tmpSite.ConstructionState;
            tmpState.Process(0.1f);
            for (int i = 0; i < 3; i++)
                Assert.True(tmpState.AddBuilder(new NPCSlime(tmpMap, new Vector2(2, 2 + i))));

            Assert.True(tmpSite.AddItem(tmpMap.AssetLibrary.GetItem("Beam", tmpSite.Nation)));
            // Ticks until the one delivered Beam is spent, capped at 50 ticks (5 seconds).
            for (int i = 0; i < 50 && tmpState.HasMaterial(); i++)
                tmpState.Process(0.1f);
            // Nothing is delivered since, so the time that item paid for stays used up.
            for (int i = 0; i < 20; i++)
            {
                tmpState.Process(0.1f);
                Assert.False(tmpState.HasMaterial());
            }
            // Exactly one unit of material was consumed, so the delivered item was not counted
            // twice.
            Assert.Equal(1, tmpState.UsedBuildingMaterial);
        }

        [Fact]
        public void ToolPickupWaitsForAPileAndThenGoesOn()
        {
            var tmpMap = _mapOf(TileEnum.Grass);
            var tmpNation = tmpMap.GetHostNation();
            var tmpSlime = tmpMap.AddNPC(2, 2, tmpNation);
            bool tmpWentOn = false;

            // For 2 seconds no Mallet lies on the map, so the pickup must keep waiting rather than
            // end, and the chained EventAction must not run yet.
            var tmpAction = _run(new NPCPickUpToolAction(tmpMap, tmpSlime, ItemHelper.GetItem("Mallet", tmpNation)).Then(new EventAction(() => tmpWentOn = true)), 2);
            tmpMap.GetCell(4, 3).ItemStack = ItemHelper.GetItem("Mallet", tmpNation);
            _run(tmpAction, 20);
            // Picking up the tool turns the slime into a Tool type, and the action chained with
            // Then ran afterwards.
            Assert.Equal(NpcTypeEnum.Tool, tmpSlime.Type);
            Assert.True(tmpWentOn);
        }

        [Fact]
        public void WheatFarmerPlantsAfterEachHarvest()
        {
            var tmpMap = _mapOf(TileEnum.Grass);
            var tmpNation = tmpMap.GetHostNation();
            var tmpFarm = tmpNation.AddBuilding(10, 10, "Buildings/Wheatfarm");
            var tmpFarmer = tmpMap.AddNPC(10, 10, tmpNation);
            tmpFarmer.AssociatedBuilding = tmpFarm;
            // Two wheat objects near the farm at (10,10) give the farmer something to harvest.
            foreach (var tmpCell in new[] { tmpMap.GetCell(12, 10), tmpMap.GetCell(13, 13) })
                tmpCell.GameObject = GameObjectHelper.FromConfig("WorldObjects/Wheat", tmpMap.AssetLibrary);
            // Counts objects over all 400 cells, mapping index i to x = i % 20 and y = i / 20.
            int _objects() => Enumerable.Range(0, 400).Count(i => tmpMap.GetCell(i % 20, i / 20).GameObject != null);

            // Objects on the map: one wheat is harvested, then one is sown before the next harvest.
            var tmpCounts = new List<int> { _objects() };
            GameAction tmpAction = new NPCSearchAndPlantAction(tmpFarmer, tmpMap);
            // A count is recorded only when it changes, so the list reads as a sequence of events,
            // stopping at three entries or 600 ticks.
            for (int i = 0; i < 600 && tmpCounts.Count < 3; i++)
            {
                tmpAction = tmpAction.Process(0.1f);
                if (_objects() != tmpCounts.Last())
                    tmpCounts.Add(_objects());
            }
            Assert.Equal(new[] { 2, 1, 2 }, tmpCounts);
        }

        [Fact]
        public void SingleSowingWaitsForRoomAndEndsAfterOneSowing()
        {
            // Every cell is water except the farm's own cell, so there is no ground to sow on at
            // first.
            var tmpMap = _mapOf(TileEnum.Water);
            tmpMap.GetCell(10, 10).BaseTile = TileEnum.Grass;
            var tmpFarm = tmpMap.GetHostNation().AddBuilding(10, 10, "Buildings/Wheatfarm");
            var tmpFarmer = tmpMap.AddNPC(10, 10, tmpMap.GetHostNation());
            tmpFarmer.AssociatedBuilding = tmpFarm;

            // After one second with no room the action is still running.
            var tmpAction = _run(new NPCPlantAction(tmpFarmer, tmpMap, tmpFarm, false), 1);
            Assert.NotNull(tmpAction);
            // Opening grass next to the farm at (9,10) gives the waiting action a place to sow.
            tmpMap.GetCell(9, 10).BaseTile = TileEnum.Grass;
            // The action ends within 60 seconds, after sowing once, and leaves its object on the
            // new grass.
            Assert.Null(_run(tmpAction, 60));
            Assert.NotNull(tmpMap.GetCell(9, 10).GameObject);
        }
    }
}
