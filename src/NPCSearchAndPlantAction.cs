/*
 * Alternates one search-and-return trip with one planting trip for the NPC's associated building,
 * each created without looping. The wrapper stays the NPC's action and steps the inner chain each
 * frame. When the inner action returns null, the next creator runs, and after both, a fresh
 * wrapper restarts the cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class NPCSearchAndPlantAction : NPCAction
    {
        /// <summary>
        /// Order matters: index 0 searches and index 1 plants.
        /// </summary>
        private static List<Func<INpcSlime,GameMapInformation, GameAction>> _actionCreatorList = new List<Func<INpcSlime, GameMapInformation, GameAction>>() {
                ( (INpcSlime inSlime, GameMapInformation inMap) => { return new NPCSearchOnMapAction(inSlime, inMap, inSlime.AssociatedBuilding, false); }) ,
                ( (INpcSlime inSlime, GameMapInformation inMap) => { return new NPCPlantAction(inSlime, inMap, inSlime.AssociatedBuilding, false); })
            };

        private GameMapInformation _map;
        private int _index = 0;
        private GameAction _action;

        public NPCSearchAndPlantAction(INpcSlime inSlime, GameMapInformation inMap) : base(inSlime)
        {
            _map = inMap;
        }

        public override GameAction Process(float inDelta)
        {
            if (npc.AssociatedBuilding.IsMarkedToDelete)
            {
                return new NPCPorterAction(_map, npc);
            }

            if (_action == null)
            {
                if (_index < _actionCreatorList.Count)
                {
                    _action = _actionCreatorList[_index](npc, _map);
                }
                else
                {
                    return new NPCSearchAndPlantAction(npc, _map);
                }

                _index++;
            }

            // The inner chain's result replaces it; null means that step is finished.
            _action = _action.Process(inDelta);


            return this;
        }

        public override GameAction Abort()
        {
            return Abort(new NPCWaitForNewBuildingAction(npc));
        }

    }
}
