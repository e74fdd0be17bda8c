using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    /// <summary>
    /// Geometry and path finding on the hex grid. Cells are (x, y) with odd rows drawn half a cell to
    /// the right, as GameMapInformation.TileToPixel places them.
    /// </summary>
    public static class PathHelper
    {
        /// <summary>
        /// The six neighbours in a fixed order per row parity (GameWorldCreationHelper maps these
        /// indices to the tile sides); cells outside the map are left out.
        /// </summary>
        public static List<Vector2> NeighbourCellList(Vector2 inPosition, GameMapInformation inMap)
        {
            return NeighbourCellList_NoMapBoundary(inPosition).Where(inItem => inMap.IsPositionValidCell(inItem.x, inItem.y)).ToList();
        }

        public static Vector2[] NeighbourCellList_NoMapBoundary(this Vector2 inPosition)
        {
            float x = inPosition.x, y = inPosition.y;
            if (Math.Abs((int)y) % 2 == 0)
            {
                return new[]
                {
                    new Vector2(x, y - 1), new Vector2(x - 1, y), new Vector2(x + 1, y),
                    new Vector2(x, y + 1), new Vector2(x - 1, y - 1), new Vector2(x - 1, y + 1)
                };
            }
            return new[]
            {
                new Vector2(x, y - 1), new Vector2(x, y + 1), new Vector2(x + 1, y),
                new Vector2(x + 1, y + 1), new Vector2(x + 1, y - 1), new Vector2(x - 1, y)
            };
        }

        /// <summary>
        /// Cells two steps out along each of the six directions, inside the map.
        /// </summary>
        public static List<Vector2> NeighbourCellList_Spaced(Vector2 inPosition, GameMapInformation inMap)
        {
            var tmpCube = _toCube(inPosition);
            return NeighbourCellList_NoMapBoundary(inPosition)
                .Select(inItem => _fromCube(tmpCube + (_toCube(inItem) - tmpCube) * 2))
                .Where(inItem => inMap.IsPositionValidCell(inItem.x, inItem.y))
                .ToList();
        }

        /// <summary>
        /// Squared distance, so callers compare it with squared radii.
        /// </summary>
        public static float CalculateDistance(Vector2 inFrom, Vector2 inTo)
        {
            return (inTo.x - inFrom.x) * (inTo.x - inFrom.x) + (inTo.y - inFrom.y) * (inTo.y - inFrom.y);
        }

        /// <summary>
        /// The right, bottom-left and bottom-right neighbours of the cell.
        /// </summary>
        public static (GameTileInformation, GameTileInformation, GameTileInformation) GetRightAndBottomCells(GameMapInformation inMap, int inX, int inY)
        {
            int tmpLeftX = inY % 2 == 0 ? inX - 1 : inX;
            return (inMap.GetCell(inX + 1, inY), inMap.GetCell(tmpLeftX, inY + 1), inMap.GetCell(tmpLeftX + 1, inY + 1));
        }

        /// <summary>
        /// A* from inFrom to inTo, both included. Every cell between them must be traversable; the
        /// start and the goal need not be. Null when there is no path.
        /// </summary>
        public static List<Vector2> CalculatePathAStar(Vector2 inFrom, Vector2 inTo, GameMapInformation inMap)
        {
            inFrom = new Vector2((int)inFrom.x, (int)inFrom.y);
            inTo = new Vector2((int)inTo.x, (int)inTo.y);
            if (!inMap.IsPositionValidCell(inFrom.x, inFrom.y) || !inMap.IsPositionValidCell(inTo.x, inTo.y))
                return null;
            if (inFrom == inTo)
                return new List<Vector2> { inFrom };
            // The goal is entered from a neighbour, so one that is neither the start nor walkable
            // cannot be reached; this saves searching the whole island.
            if (!NeighbourCellList(inTo, inMap).Any(inItem => inItem == inFrom || inMap.GetCell(inItem).CanTraverse()))
                return null;

            var tmpCameFrom = new Dictionary<Vector2, Vector2>();
            var tmpCost = new Dictionary<Vector2, int> { { inFrom, 0 } };
            var tmpOpen = new PriorityQueue<Vector2, int>();
            var tmpGoalCube = _toCube(inTo);
            tmpOpen.Enqueue(inFrom, 0);

            while (tmpOpen.TryDequeue(out var tmpCurrent, out _))
            {
                if (tmpCurrent == inTo)
                {
                    var tmpPath = new List<Vector2> { tmpCurrent };
                    while (tmpCameFrom.TryGetValue(tmpCurrent, out tmpCurrent))
                        tmpPath.Add(tmpCurrent);
                    tmpPath.Reverse();
                    return tmpPath;
                }

                int tmpNextCost = tmpCost[tmpCurrent] + 1;
                foreach (var tmpNeighbour in NeighbourCellList(tmpCurrent, inMap))
                {
                    if (tmpNeighbour != inTo && !inMap.GetCell(tmpNeighbour).CanTraverse())
                        continue;
                    if (tmpCost.TryGetValue(tmpNeighbour, out var tmpKnownCost) && tmpKnownCost <= tmpNextCost)
                        continue;
                    tmpCost[tmpNeighbour] = tmpNextCost;
                    tmpCameFrom[tmpNeighbour] = tmpCurrent;
                    tmpOpen.Enqueue(tmpNeighbour, tmpNextCost + _hexDistance(_toCube(tmpNeighbour), tmpGoalCube));
                }
            }

            return null;
        }

        public static List<Vector2> NpcPathAccess(INpcSlime inNpc, Vector2 inTarget, GameMapInformation inMap)
        {
            return CalculatePathAStar(inNpc.CurrentPosition, inTarget, inMap);
        }

        /// <summary>
        /// The nearest world object of that name within inMaxDistance that can be walked to.
        /// </summary>
        public static Vector2? FindNearestTileWithObject(Vector2 inFrom, GameMapInformation inMap, string inObjectName, Nation inNation, int inMaxDistance)
        {
            foreach (var tmpItem in inMap.WorldObjectPositionHelper.GetItemsOrderedByDistance((int)inFrom.x, (int)inFrom.y, inNation, inObjectName, inMaxDistance))
            {
                var tmpPosition = new Vector2(tmpItem.X, tmpItem.Y);
                if (CalculatePathAStar(inFrom, tmpPosition, inMap) != null)
                    return tmpPosition;
            }

            return null;
        }

        /// <summary>
        /// The path to the nearest pile of the item that can still be taken and does not lie on a
        /// building's input slot; null if there is none.
        /// </summary>
        public static List<Vector2> FindNearestReachableItemOfType(INpcSlime inNpc, string inItemName, GameMapInformation inMap)
        {
            var tmpPiles = inMap.ItemPositionHelper.GetItemsOrderedByDistance((int)inNpc.CurrentPosition.x, (int)inNpc.CurrentPosition.y, inNpc.Nation, inItemName)
                .Where(inItem => inItem.IsItemStackAvailable(inMap.ItemLockHelper, ItemLockEnum.RemoveItemFromPile))
                .Where(inItem => !_isBuildingInput(inMap, new Vector2(inItem.X, inItem.Y)));

            foreach (var tmpPile in tmpPiles)
            {
                var tmpPath = CalculatePathAStar(inNpc.CurrentPosition, new Vector2(tmpPile.X, tmpPile.Y), inMap);
                if (tmpPath != null)
                    return tmpPath;
            }

            return null;
        }

        private static bool _isBuildingInput(GameMapInformation inMap, Vector2 inPosition)
        {
            // Construction slots lie beside the building, not on its cells, so nearby buildings are
            // asked too.
            return inMap.BuildingPositionHelper.GetItemsOrderedByDistance((int)inPosition.x, (int)inPosition.y, null, null, 10)
                .Any(inItem => inItem.Object.TypeForItemPosition(inPosition) == InOutEnum.Input);
        }

        /// <summary>
        /// Breadth-first from inFrom to the nearest walkable cell, at most inMaxDistance steps away,
        /// that is not locked for adding; the start cell counts. Gives the cell and the path to it.
        /// </summary>
        public static Tuple<Vector2, List<Vector2>> FindEmptySpotToDropItem(GameMapInformation inMap, Vector2 inFrom, int inMaxDistance)
        {
            inFrom = new Vector2((int)inFrom.x, (int)inFrom.y);
            var tmpCameFrom = new Dictionary<Vector2, Vector2>();
            var tmpDistance = new Dictionary<Vector2, int> { { inFrom, 0 } };
            var tmpQueue = new Queue<Vector2>();
            tmpQueue.Enqueue(inFrom);

            while (tmpQueue.Count > 0)
            {
                var tmpCurrent = tmpQueue.Dequeue();
                var tmpCell = inMap.GetCell(tmpCurrent);
                if (tmpCell.CanTraverse() && !inMap.ItemLockHelper.IsItemLocked(tmpCurrent, ItemLockEnum.AddItemToPile))
                {
                    var tmpPath = new List<Vector2> { tmpCurrent };
                    for (var tmpStep = tmpCurrent; tmpCameFrom.TryGetValue(tmpStep, out tmpStep);)
                        tmpPath.Add(tmpStep);
                    tmpPath.Reverse();
                    return new Tuple<Vector2, List<Vector2>>(tmpCurrent, tmpPath);
                }

                // Only walkable cells lead on; the start may be a blocked cell such as a building.
                if (tmpDistance[tmpCurrent] >= inMaxDistance || (tmpCurrent != inFrom && !tmpCell.CanTraverse()))
                    continue;

                foreach (var tmpNeighbour in NeighbourCellList(tmpCurrent, inMap))
                {
                    if (tmpDistance.ContainsKey(tmpNeighbour) || !inMap.GetCell(tmpNeighbour).CanTraverse())
                        continue;
                    tmpDistance[tmpNeighbour] = tmpDistance[tmpCurrent] + 1;
                    tmpCameFrom[tmpNeighbour] = tmpCurrent;
                    tmpQueue.Enqueue(tmpNeighbour);
                }
            }

            return null;
        }

        private static AxialCell _toCube(Vector2 inPosition)
        {
            int tmpX = (int)inPosition.x, tmpY = (int)inPosition.y;
            int tmpQ = tmpX - (tmpY - (tmpY & 1)) / 2;
            return new AxialCell(tmpQ, tmpY);
        }

        private static Vector2 _fromCube(AxialCell inCube)
        {
            return new Vector2(inCube.Q + (inCube.R - (inCube.R & 1)) / 2, inCube.R);
        }

        private static int _hexDistance(AxialCell inA, AxialCell inB)
        {
            int tmpDq = inA.Q - inB.Q, tmpDr = inA.R - inB.R;
            return (Math.Abs(tmpDq) + Math.Abs(tmpDr) + Math.Abs(tmpDq + tmpDr)) / 2;
        }

        /// <summary>
        /// Axial hex coordinates, in which the six directions are plain vectors.
        /// </summary>
        private struct AxialCell
        {
            public readonly int Q;
            public readonly int R;

            public AxialCell(int inQ, int inR)
            {
                Q = inQ;
                R = inR;
            }

            public static AxialCell operator +(AxialCell inA, AxialCell inB) => new AxialCell(inA.Q + inB.Q, inA.R + inB.R);
            public static AxialCell operator -(AxialCell inA, AxialCell inB) => new AxialCell(inA.Q - inB.Q, inA.R - inB.R);
            public static AxialCell operator *(AxialCell inA, int inFactor) => new AxialCell(inA.Q * inFactor, inA.R * inFactor);
        }
    }
}
