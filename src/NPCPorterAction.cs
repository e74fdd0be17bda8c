/*
 * Runs a porter NPC that carries missing items to buildings of its nation that request them. Each
 * Process looks for a request whose item and drop spot are both reachable. It then locks the
 * source pile and the drop spot and builds a fetch-and-deliver chain ending in a fresh porter
 * action. Without work, it yields to a queued base action, otherwise wanders one tile and idles,
 * and otherwise idles for 1.2 seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class NPCPorterAction : NPCAction
    {
        private GameMapInformation _map;

        public NPCPorterAction(GameMapInformation inMap, INpcSlime inSlime) : base(inSlime)
        {
            _map = inMap;
        }

        public override GameAction Process(float inDelta)
        {
            Tuple<Building, Vector2?, string> tmpTransport = FindNextItemToTransport();

            if (tmpTransport != null)
            {
                return StartTransportItemToBuilding(tmpTransport);
            }

            GameAction tmpResult = base.Process(inDelta);
            if (tmpResult != null)
            {
                return tmpResult;
            }

            GameAction tmpMove = NPCIdleMoveAction.MoveRandomly(_map, npc);
            if (tmpMove != null)
            {
                // The idle time is drawn from 0 up to 6 seconds.
                return tmpMove.Then(new IdleAction((float)new Random().NextDouble()*6), true).Then(new NPCPorterAction(_map, npc), true);
            }

            return _getPorterWaitAction();
        }

        public GameAction StartTransportItemToBuilding(Tuple<Building, Vector2?, string> inTransport)
        {

            Vector2 tmpDropPosition = inTransport.Item1.GetPlacementPositionForItem(inTransport.Item3);
            // If either spot is already locked, the trip is not started, and the porter waits and
            // searches again.
            if (_map.ItemLockHelper.IsItemLocked(tmpDropPosition, ItemLockEnum.AddItemToPile) ||
               _map.ItemLockHelper.IsItemLocked(inTransport.Item2.Value, ItemLockEnum.RemoveItemFromPile))
            {
                return _getPorterWaitAction();
            }

            System.Diagnostics.Stopwatch tmpStopWatch = _map.Debug.NewStopwatch();
            // Both paths are checked from the NPC's current tile; the drop path is not checked
            // from the source pile.
            if (PathHelper.CalculatePathAStar(npc.CurrentPosition, inTransport.Item2.Value, _map) == null
                    || PathHelper.CalculatePathAStar(npc.CurrentPosition, tmpDropPosition, _map) == null)
            {
                _map.Debug.AddTime(tmpStopWatch, "NPC_CalculatePath PorterAction");
                return _getPorterWaitAction();
            }
            _map.Debug.AddTime(tmpStopWatch, "NPC_CalculatePath PorterAction");

            // Locks are taken only after both checks pass, so a failed check leaves nothing
            // locked; the tokens travel with the pick-up and delivery steps.
            RemoveLockToken tmpRemoveLock = _map.ItemLockHelper.Lock(inTransport.Item2.Value, ItemLockEnum.RemoveItemFromPile);
            tmpRemoveLock.Message = "from NPCPorterAction";
            RemoveLockToken tmpDropLock = _map.ItemLockHelper.Lock(tmpDropPosition, ItemLockEnum.AddItemToPile);
            tmpDropLock.Message = "from NPCPorterAction";
            inTransport.Item1.AddVisitor(npc);
            return new GoToMapTileAction(npc, _map, inTransport.Item2.Value)
                .Then(new WaitAction(0.5f), true)
                .Then(new PickUpItemAction(npc, _map, tmpRemoveLock), true)
                .Then(new GoToMapTileAction(npc, _map, tmpDropPosition), true).Then(new WaitAction(0.2f), true)
                .Then(new NPCAddItemToBuilding(npc, inTransport.Item1, inTransport.Item3, tmpDropLock), true).Then(new WaitAction(0.2f), true)
                .Then(new NPCPorterAction(_map, npc), true);
        }

        private GameAction _getPorterWaitAction()
        {
            return new IdleAction(1.2f).Then(new NPCPorterAction(_map, npc), true);
        }

        public Tuple<Building, Vector2?, string> FindNextItemToTransport()
        {
            foreach (Building tmpBuilding in _map.BuildingPositionHelper.GetBuildingsWithItemRequest(npc.Nation))
            {
                foreach (string tmpItemName in tmpBuilding.MissingItemList())
                {
                    // The last path element is the item's tile; a match also needs a path from the
                    // NPC to the building's drop spot.
                    List<Vector2> tmpPath = PathHelper.FindNearestReachableItemOfType(npc, tmpItemName, _map);
                    if (tmpPath != null && PathHelper.CalculatePathAStar(npc.CurrentPosition, tmpBuilding.GetPlacementPositionForItem(tmpItemName ), _map) != null)
                    {
                        // Buildings and their missing items are scanned in the order the helpers
                        // return them, and the first match wins; Item2 is never null here.
                        return new Tuple<Building, Vector2?, string>(tmpBuilding, tmpPath[tmpPath.Count - 1], tmpItemName);
                    }
                }
            }
            return null;
        }
    }
}
