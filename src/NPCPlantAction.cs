/*
 * Has a planter NPC carry a sapling from its building to a free spot within the building's work
 * range, plant the building's create type there, return, and rest, repeating by default. When no
 * free spot exists, it yields to a queued base action or waits inside the building and retries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class NPCPlantAction : NPCAction
    {
        private GameMapInformation _map;
        private Building _building;
        private bool _loop;


        public NPCPlantAction(INpcSlime inSlime, GameMapInformation inMap, Building inBuilding, bool inLoop = true) : base(inSlime)
        {
            _map = inMap;
            _building = inBuilding;
            _loop = inLoop;
        }

        public override GameAction Process(float inDelta)
        {
            if (_building.IsMarkedToDelete)
            {
                return new NPCPorterAction(_map, npc);
            }

            // Item1 is the drop tile and Item2 the path used to walk there.
            Tuple<Vector2, List<Vector2>> tmpPositions =  PathHelper.FindEmptySpotToDropItem(_building.Map, _building.Position, _building.WorkRange);
            if (tmpPositions != null)
            {
                // The spot is locked for adding before the trip, and the token is handed to
                // PlantItemAction.
                RemoveLockToken tmpLockToken = _map.ItemLockHelper.Lock(tmpPositions.Item1, ItemLockEnum.AddItemToPile);
                tmpLockToken.Message = "from NPCPlantAction";
                Item tmpSapling = ObjectLoadHelper.GetItem("Sapling", npc.Nation);
                // The sapling is given to the NPC now, while the chain that uses it runs later.
                npc.AddItem(tmpSapling);
                GameAction tmpResult = new NPCLeavesBuilding(npc).Then(new WaitAction(0.2f), true).Then(new GoToMapTileAction(npc, _map, tmpPositions.Item2), true).Then(new WaitAction(0.2f), true)
                    .Then(new NPCUseItemAction(npc, false), true).Then(new NPCWiggleAnimation(npc, 2), true)
                    .Then(new PlantItemAction(npc, _map, _building.CreateType, tmpLockToken), true).Then(new WaitAction(0.2f), true).Then(new GoToMapTileAction(npc, _map, _building.Position), true).Then(new WaitAction(0.1f), true).Then(new NPCEntersBuilding(npc), true)
                    .Then(new WaitActionWithBuildingPaused(_building, 4), true);

                if (_loop)
                {
                    // The return value of Then is ignored here, so this step relies on Then
                    // extending the chain that tmpResult already holds.
                    tmpResult.Then(new NPCPlantAction(npc, _map, _building), true);
                }

                return tmpResult;
            }

            GameAction tmpAction = base.Process(inDelta);
            if (tmpAction != null)
            {
                return tmpAction;
            }

            return _getWaitAction();
        }

        private GameAction _getWaitAction()
        {
            // The retry keeps the loop flag, unlike the looping step in Process, which creates the
            // next action with the default.
            return new NPCEntersBuilding(npc).Then(new WaitActionWithBuildingPaused(_building, 7), true).Then(new NPCPlantAction(npc, _map, _building, _loop), true);
        }

        public override GameAction Abort()
        {
            return Abort(new NPCWaitForNewBuildingAction(npc));
        }

    }
}
