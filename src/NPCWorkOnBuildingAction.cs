/*
 * Keeps a builder NPC working on a construction site for as long as the site exists, is not paused
 * and has material. Each frame it registers the NPC as a builder. Once it stops or is aborted, it
 * releases its builder claim and visitor entry, steps to a random neighbour if possible, and then
 * continues with the base action's result.
 */
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class NPCWorkOnBuildingAction : NPCAction
    {
        private Building _building;

        public NPCWorkOnBuildingAction(Building inBuilding, INpcSlime inSlime) : base(inSlime)
        {
            _building = inBuilding;
        }

        public override GameAction Process(float inDelta)
        {
            if (_building == null || _building.ConstructionState == null || _building.IsPaused)
            {
                _removeBuilderFromBuilding();
                return _moveThenNext(base.Process(inDelta));
            }

             // Registration repeats on every frame in which the work continues.
             _building.ConstructionState.AddBuilder(npc);

            if (!_building.ConstructionState.HasMaterial())
            {
                _removeBuilderFromBuilding();
                return _moveThenNext(base.Process(inDelta));
                
            }

            return this;
        }

        public override GameAction Abort()
        {
            _removeBuilderFromBuilding();
            return _moveThenNext(base.Abort());
        }

        private GameAction _moveThenNext(GameAction inNext)
        {
            // Without a building there is nothing to leave, so the next action follows at once.
            if (_building == null)
                return inNext;
            _building.RemoveVisitor(npc);
            GameAction tmpMove = NPCIdleMoveAction.MoveRandomly(_building.Map, npc);
            if (tmpMove != null)
            {
                return tmpMove.Then(inNext, false);
            }

            return inNext;
        }

        private void _removeBuilderFromBuilding()
        {
            // Without a construction state nothing is released, so the count is lowered only while
            // construction is still under way.
            if( _building?.ConstructionState != null)
            {
                _building.ConstructionState.BuilderRequestCount--;
                _building.ConstructionState.RemoveBuilder(npc);
                _building.RemoveVisitor(npc);
            }
        }
    }
}
