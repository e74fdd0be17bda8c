/*
 * Makes an NPC step to one random traversable neighbouring tile, or falls back to the base action
 * when no such step is possible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class NPCIdleMoveAction : NPCAction
    {
        private GameMapInformation _map;

        public NPCIdleMoveAction(GameMapInformation inMap, INpcSlime inSlime) : base(inSlime)
        {
            _map = inMap;
        }

        public override GameAction Process(float inDelta)
        {
            GameAction tmpResult = MoveRandomly(_map, npc);

            if (tmpResult != null)
            {
                // The random step runs first, and the queued next action is attached after it.
                return tmpResult.Then(_next, false);
            }

            return base.Process(inDelta);
        }

        public static GameAction MoveRandomly(GameMapInformation inMap, INpcSlime inSlime)
        {
            // Only neighbours whose cell can be traversed are candidates; with none, null tells
            // callers that no move is possible.
            List<Vector2> tmpCellList = PathHelper.NeighbourCellList(inSlime.CurrentPosition, inMap).Where(inItem => inMap.GetCell(inItem).CanTraverse()).ToList();
            if (tmpCellList.Count == 0)
            {
                return null;
            }

            System.Random tmpRand = new Random();
            Vector2 tmpPosition = tmpCellList[tmpRand.Next(tmpCellList.Count)];

            // The chosen neighbour is kept only if A* finds a path to it; otherwise no other
            // neighbour is tried and null is returned.
            if (PathHelper.CalculatePathAStar(inSlime.CurrentPosition, tmpPosition, inMap) != null)
            {
                return new GoToMapTileAction(inSlime, inMap, tmpPosition);
            }
            return null;
        }

    }
}
