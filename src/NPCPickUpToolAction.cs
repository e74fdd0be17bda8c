/*
 * Sends an NPC to the nearest reachable pile holding the named tool for its nation, picks the tool
 * up, and makes the NPC a tool or weapon worker before the queued next action runs. The built
 * chain is processed in the same call, so walking starts without a frame's delay.
 */
using System;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class NPCPickUpToolAction : NPCAction
    {
        private GameMapInformation _map;
        private Building _building;
        private Item _toolToPickUp;

        public NPCPickUpToolAction(GameMapInformation inMap, INpcSlime inSlime, Item inTool) : base(inSlime)
        {
            _map = inMap;
            _toolToPickUp = inTool;
        }

        public override GameAction Process(float inDelta)
        {
            // Piles are tried in distance order and the first with an A* path wins, at the cost of
            // one path search per skipped pile.
            ObjectWithPosition<Item> tmpItemPosition = _map
                                                    .ItemPositionHelper
                                                    .GetItemsOrderedByDistance((int)npc.CurrentPosition.x, (int)npc.CurrentPosition.y, npc.Nation, _toolToPickUp.Name )
                                                    .Where(inItem => PathHelper.CalculatePathAStar(npc.CurrentPosition, new Vector2(inItem.X, inItem.Y), _map) != null)
                                                    .FirstOrDefault();

            // With no reachable pile it waits and then looks again, keeping what follows.
            if ( tmpItemPosition == null)
            {
                return new WaitAction(0.5f).Then(this, false);
            }

            // The pile is locked for removal before walking, and the token is handed to the
            // pick-up step.
            RemoveLockToken tmpLockToken = _map.ItemLockHelper.Lock(tmpItemPosition.X, tmpItemPosition.Y, ItemLockEnum.RemoveItemFromPile);
            tmpLockToken.Message = "from NPCPickUpToolAction";
            // The NPC type follows the item type: Tool gives a tool worker, and anything else a
            // weapon worker.
            return new GoToMapTileAction(npc, _map, new Vector2(tmpItemPosition.X, tmpItemPosition.Y))
                .Then( new PickUpItemAction(npc, _map, tmpLockToken ), true)
                .Then( new EventAction( () => ObjectLoadHelper.SetSlimeWorkerTypeIcon(_toolToPickUp.Name, npc as NPCSlime ) ), true)
                .Then( new EventAction(() => (npc as NPCSlime).Type = ( _toolToPickUp.Type == ItemType.Tool ? NpcTypeEnum.Tool : NpcTypeEnum.Weapon )), true)
                .Then( new NPCUseItemAction(npc), true)
                .Then( new NPCIdleMoveAction(_map, npc), true)
                .Then(_next, false)
                .Process(inDelta);
        }
    }
}
