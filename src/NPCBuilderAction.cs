/*
 * Drives a builder NPC. Each Process looks for a building under construction for the NPC's nation
 * that has material, walks to a reachable spot next to it, works there, and then starts over. When
 * there is no building, the building is paused, or no spot is reachable, a wait chain releases the
 * builder's claim, idles, and restarts with a fresh builder action. BuilderRequestCount is raised
 * when a trip starts and lowered by the wait chain or by the work action.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class NPCBuilderAction : NPCAction
    {
        private GameMapInformation _map;
        private Building _building;

        public NPCBuilderAction(GameMapInformation inMap, INpcSlime inSlime ) : base(inSlime)
        {
            _map = inMap;
        }

        public NPCBuilderAction(Building inBuilding, INpcSlime inSlime) : base(inSlime)
        {
            _building = inBuilding;
            _map = _building.Map;
        }

        public override GameAction Process(float inDelta)
        {
            // A found building replaces any building given to the constructor; if none has
            // material, the previous one is kept.
            _findNextBuildingToBuild();

            if (_building == null)
            {
                return _getWaitAction();
            }

            if (_building.IsPaused)
            {
                return _getWaitAction();
            }

            return GetStartBuildingAction();
        }

        private static List<Vector2> _targetPositionList = new List<Vector2>();

        public GameAction GetStartBuildingAction()
        {
            // Each earlier request skips two candidate positions, so with 1 request the search
            // starts at the third; only positions the NPC can reach count.
            Vector2 targetPosition = BuildingHelper.CalculatePossibleItemPositions(_building)
                .Skip(_building.ConstructionState.BuilderRequestCount * 2)
                .Where(inItem => PathHelper.NpcPathAccess(npc, inItem , _map) != null )
                .FirstOrDefault();

            // FirstOrDefault returns Vector2.Zero when nothing is left, so Zero means no spot and
            // leads to a 3 second wait.
            if ( targetPosition == Vector2.Zero)
            {
                return _getWaitAction(3);
            }

            _targetPositionList.Insert(0, targetPosition);

            _building.ConstructionState.BuilderRequestCount++;
            _building.AddVisitor(npc);
            return  new GoToMapTileAction(npc, _building.Map, targetPosition)
                               .Then(new EventAbortAction(() => { GameEventHandler.Get().Log("NPC Builder cannot access Building " + _building.Name + " " + _building.Nation.Name); GameEventHandler.Get().Log(_next?.ToString() ?? ""); }), true)
                               .Then(new NPCWorkOnBuildingAction(_building, npc), true)
                               .Then(_getWaitAction(0.3f), false);
        }

        public override GameAction Abort()
        {
            return new NPCBuilderAction(_map, npc);
        }

        private void _findNextBuildingToBuild()
        {
            foreach( Building tmpBuilding in _map.BuildingPositionHelper.GetBuildingsInConstruction(npc.Nation, npc.CurrentPosition ))
            {
                if( tmpBuilding.ConstructionState?.HasMaterial() == true)
                {
                    _building = tmpBuilding;
                    break;
                }
            }
        }

        private GameAction _getWaitAction(float inTime=2)
        {
            // The release runs when the chain reaches the event, not when the chain is built, and
            // it then clears _building.
            return new EventAction(() => _removeBuilderFromBuilding()).Then(new IdleAction(inTime), true).Then(new NPCBuilderAction(_map, npc), true);
        }

        private void _removeBuilderFromBuilding()
        {
            if( _building?.ConstructionState != null)
            {
                _building.ConstructionState.BuilderRequestCount--;
                _building.ConstructionState.RemoveBuilder(npc);
            }

            _building = null;
        }
    }
}
