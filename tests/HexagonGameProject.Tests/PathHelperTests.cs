/*
 * Tests the hex grid helpers on a 10x10 grass map split by a water column at x = 5. Neighbour
 * lists are checked to follow the row parity and to be clipped at the map edge, and A* to go
 * through the single opening or return null. The drop spot and nearest item searches are checked
 * to skip locked, blocked, unreachable or building-owned cells. Noise is checked to repeat for a
 * seed, to differ between seeds, to stay in range and to be smooth.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using HexagonGameProject.Data.Code;
using Xunit;

namespace HexagonGameProject.Tests
{
    public class PathHelperTests
    {
        /// <summary>
        /// A grass map with a water wall in column 5 that is open only at row 8.
        /// </summary>
        private static GameMapInformation _mapWithWall(bool inOpening)
        {
            var tmpMap = new GameMapInformation(10, 10, "");
            for (int x = 0; x < 10; x++)
                for (int y = 0; y < 10; y++)
                    tmpMap.GetCell(x, y).BaseTile = x == 5 && !(inOpening && y == 8) ? TileEnum.Water : TileEnum.Grass;
            return tmpMap;
        }

        [Fact]
        public void NeighbourOrderFollowsTheRowParity()
        {
            var tmpMap = _mapWithWall(true);
            // Even row 4 gives the four straight neighbours, then the two at x - 1. Odd row 5
            // takes its extra cells at x + 1 instead. Water cells such as (5,4) are still listed,
            // so only the map bounds filter this list.
            Assert.Equal(new[] { new Vector2(4, 3), new Vector2(3, 4), new Vector2(5, 4), new Vector2(4, 5), new Vector2(3, 3), new Vector2(3, 5) },
                PathHelper.NeighbourCellList(new Vector2(4, 4), tmpMap));
            Assert.Equal(new[] { new Vector2(4, 4), new Vector2(4, 6), new Vector2(5, 5), new Vector2(5, 6), new Vector2(5, 4), new Vector2(3, 5) },
                PathHelper.NeighbourCellList(new Vector2(4, 5), tmpMap));
            // At the corner only the cells inside the map are left.
            Assert.Equal(new[] { new Vector2(1, 0), new Vector2(0, 1) }, PathHelper.NeighbourCellList(new Vector2(0, 0), tmpMap));
        }

        [Fact]
        public void PathGoesAroundWaterThroughTheOpening()
        {
            var tmpMap = _mapWithWall(true);
            List<Vector2> tmpPath = PathHelper.CalculatePathAStar(new Vector2(2, 2), new Vector2(8, 2), tmpMap);

            Assert.Equal(new Vector2(2, 2), tmpPath.First());
            Assert.Equal(new Vector2(8, 2), tmpPath.Last());
            // Row 8 holds the only grass cell in column 5, so any path across must pass (5,8).
            Assert.Contains(new Vector2(5, 8), tmpPath);
            Assert.All(tmpPath, inItem => Assert.True(tmpMap.GetCell(inItem).CanTraverse()));
            // Each step goes to a neighbour.
            for (int i = 1; i < tmpPath.Count; i++)
                Assert.Contains(tmpPath[i], PathHelper.NeighbourCellList(tmpPath[i - 1], tmpMap));
        }

        [Fact]
        public void NoPathAcrossWaterButStartAndGoalMayBeBlocked()
        {
            // With the wall closed the result is null, not an empty list.
            Assert.Null(PathHelper.CalculatePathAStar(new Vector2(2, 2), new Vector2(8, 2), _mapWithWall(false)));

            var tmpMap = _mapWithWall(false);
            // A tree on the goal and a building on the start do not stop the walk.
            tmpMap.GetCell(3, 3).GameObject = new WorldObject { Name = "Tree" };
            tmpMap.GetCell(1, 1).BuildingObject = new Building(tmpMap);
            // The start holds a building and the goal a tree, and the path still runs from one to
            // the other.
            Assert.Equal(new Vector2(3, 3), PathHelper.CalculatePathAStar(new Vector2(1, 1), new Vector2(3, 3), tmpMap).Last());
            // A tree in the middle of the way is walked around.
            tmpMap.GetCell(2, 2).GameObject = new WorldObject { Name = "Tree" };
            Assert.DoesNotContain(new Vector2(2, 2), PathHelper.CalculatePathAStar(new Vector2(1, 2), new Vector2(3, 2), tmpMap));
        }

        [Fact]
        public void DropSpotSkipsLockedAndBlockedCells()
        {
            var tmpMap = _mapWithWall(false);
            var tmpStart = new Vector2(2, 2);
            // The start is free and unlocked, so it is its own drop spot.
            Assert.Equal(tmpStart, PathHelper.FindEmptySpotToDropItem(tmpMap, tmpStart, 5).Item1);

            tmpMap.ItemLockHelper.Lock(tmpStart, ItemLockEnum.AddItemToPile);
            var tmpSpot = PathHelper.FindEmptySpotToDropItem(tmpMap, tmpStart, 5);
            // Locking the start for adding pushes the spot to a neighbour. Item2 is then the walk
            // of two cells: the start, then the spot.
            Assert.Contains(tmpSpot.Item1, PathHelper.NeighbourCellList(tmpStart, tmpMap));
            Assert.Equal(new[] { tmpStart, tmpSpot.Item1 }, tmpSpot.Item2);

            // With every cell in reach blocked there is no spot.
            foreach (var tmpCell in PathHelper.NeighbourCellList(tmpStart, tmpMap))
                tmpMap.GetCell(tmpCell).GameObject = new WorldObject { Name = "Tree" };
            // The start stays locked and its ring of neighbours is all trees, so no cell within
            // the reach of 5 can be used.
            Assert.Null(PathHelper.FindEmptySpotToDropItem(tmpMap, tmpStart, 5));
        }

        [Fact]
        public void NearestItemSkipsBookedPilesAndBuildingInputs()
        {
            var tmpMap = _mapWithWall(false);
            var tmpNation = tmpMap.GetHostNation();
            var tmpNpc = new NPCSlime(tmpMap, new Vector2(1, 1)) { Nation = tmpNation };
            Item _rock(int inCount)
            {
                var tmpItem = new Item { Name = "Rock", Count = inCount, Nation = tmpNation };
                tmpItem.ItemPile.AddRange(new Texture[5]);
                return tmpItem;
            }
            tmpMap.GetCell(2, 1).ItemStack = _rock(1);
            tmpMap.GetCell(3, 3).ItemStack = _rock(2);
            // Across the water: never reachable.
            tmpMap.GetCell(7, 1).ItemStack = _rock(5);

            // Last() of the returned path is the cell of the pile, and (2,1) lies right next to
            // the NPC at (1,1).
            Assert.Equal(new Vector2(2, 1), PathHelper.FindNearestReachableItemOfType(tmpNpc, "Rock", tmpMap).Last());

            // A single removal booking uses up a pile of count 1, so the search moves on to (3,3).
            tmpMap.ItemLockHelper.Lock(2, 1, ItemLockEnum.RemoveItemFromPile);
            Assert.Equal(new Vector2(3, 3), PathHelper.FindNearestReachableItemOfType(tmpNpc, "Rock", tmpMap).Last());

            // A pile on a building's input slot belongs to the building.
            var tmpBuilding = new Building(tmpMap) { Name = "Buildings/Test", Nation = tmpNation, Position = new Vector2(3, 2) };
            tmpBuilding.ItemPlacementList.Add(new BuildingItemPosition { ItemType = "Rock", Access = InOutEnum.Input, OffsetX = 0, OffsetY = 1 });
            tmpMap.BuildingPositionHelper.AddPositionedItem(3, 2, tmpBuilding);
            // The input slot claims the pile at (3,3), (2,1) is booked and (7,1) lies across the
            // water, so no pile is left.
            Assert.Null(PathHelper.FindNearestReachableItemOfType(tmpNpc, "Rock", tmpMap));
        }

        [Fact]
        public void SpacedNeighboursAreTwoStepsOut()
        {
            var tmpMap = _mapWithWall(true);
            var tmpSpaced = PathHelper.NeighbourCellList_Spaced(new Vector2(4, 4), tmpMap);
            // Exactly six cells two steps out. (5,6) lies in the water column, so this list is not
            // filtered by terrain either.
            Assert.Equal(6, tmpSpaced.Count);
            Assert.Contains(new Vector2(3, 2), tmpSpaced);
            Assert.Contains(new Vector2(6, 4), tmpSpaced);
            Assert.Contains(new Vector2(5, 6), tmpSpaced);
        }

        [Fact]
        public void NoiseRepeatsForASeedAndStaysInRange()
        {
            // Seed is static, so it is set again before the third run to get the first sequence
            // back.
            Noise.Seed = 42;
            // Samples a 20x20 grid of points spaced a third apart.
            var tmpFirst = Enumerable.Range(0, 400).Select(i => Noise.Generate(i % 20 / 3f, i / 20 / 3f)).ToList();
            Noise.Seed = 7;
            var tmpOther = Enumerable.Range(0, 400).Select(i => Noise.Generate(i % 20 / 3f, i / 20 / 3f)).ToList();
            Noise.Seed = 42;
            Assert.Equal(tmpFirst, Enumerable.Range(0, 400).Select(i => Noise.Generate(i % 20 / 3f, i / 20 / 3f)));
            Assert.NotEqual(tmpFirst, tmpOther);
            // Every value for seed 42 lies within [-2, 2].
            Assert.All(tmpFirst, inValue => Assert.InRange(inValue, -2f, 2f));
            // Smooth: close points give close values.
            Assert.InRange(Noise.Generate(1.50f, 2.25f) - Noise.Generate(1.51f, 2.25f), -0.1f, 0.1f);
        }
    }
}
