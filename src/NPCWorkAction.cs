/*
 * Runs a production worker. A queued base action takes precedence; otherwise the worker picks up
 * and uses every input of the building's available production process, creates and places the
 * first output, waits, and restarts itself. If the building is marked for deletion or no process
 * is available, it waits half a second and retries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class NPCWorkAction : NPCAction
    {
        private GameMapInformation _map;
        private Building _building;

        public NPCWorkAction(INpcSlime inSlime, GameMapInformation inMap, Building inBuilding) : base(inSlime)
        {
            _map = inMap;
            _building = inBuilding;
        }

        public override GameAction Process(float inDelta)
        {
            GameAction tmpResult = base.Process(inDelta);
            if (tmpResult != null)
            {
                return tmpResult;
            }

            if (_building.IsMarkedToDelete)
            {
                return _getWaitAction();
            }

            ProductionProcess tmpProcess = _building.AvailableProduct();
            if(tmpProcess == null)
            {
                return _getWaitAction();
            }

            List<Tuple<string, int>> tmpResources = tmpProcess.RequiredResources();

            // A zero-length idle serves as the head the loop can append to, even when no inputs
            // are needed.
            GameAction tmpAction  = new IdleAction(0f);

            // Each resource is repeated by its amount, so (A,2) and (B,1) give the pickups A, A,
            // B, each followed by a 0.2 second wait.
            foreach (Tuple<string, int> tmpTuple in tmpResources.SelectMany(_multiplyResourceTuple))
            {
                tmpAction.Then(ActionHelper.PickupAndUseItem(tmpTuple.Item1, npc, _building), false).Then( new WaitAction( 0.2f), true);
            }

            List<Tuple<string, int>> tmpToCreate = tmpProcess.Produce();
            // Only the first produced entry is created and placed; its amount is not used here.
            return tmpAction.Then(new NPCWiggleAnimation(npc, 1.2f), true).Then( new NPCCreateItemAction(npc, tmpToCreate[0].Item1), true)
                   .Then(new WaitAction(0.3f), true).Then(ActionHelper.PlaceItemOnBuilding(tmpToCreate[0].Item1, npc, _building), false).Then(new WaitActionWithBuildingPaused(_building, 0.3f), true ).Then(new NPCWorkAction(npc, _map, _building), true);
        }

        private GameAction _getWaitAction()
        {
            return new WaitAction(0.5f).Then(new NPCWorkAction(npc, _map, _building), true );
        }

        private IEnumerable<Tuple<string, int>> _multiplyResourceTuple(Tuple<string,int> inElementToMultiply)
        {
            // Yields the same tuple Item2 times; an amount of 0 or less yields nothing.
            for( int tmpI=0; tmpI < inElementToMultiply.Item2; tmpI++)
            {
                yield return inElementToMultiply;
            }
        }

        public override GameAction Abort()
        {
            return Abort(new NPCWaitForNewBuildingAction(npc));
        }

    }
}
