/*
 * Walks an NPC to a map tile, given as a ready path, a fixed position, or the nearest tile holding
 * an object of a named type. The path is built lazily: the first Process call only plans it and
 * returns itself. Later calls drive a CellMoveObject until it reports the last tile, then defer to
 * the base action.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class GoToMapTileAction : NPCAction
    {
        private GameMapInformation _map;
        private CellMoveObject _move;
        private string _targetType;
        private Vector2 _targetPosition;
        public Vector2 TargetPosition { get => _targetPosition; }

        public GoToMapTileAction(INpcSlime inNpc, GameMapInformation inMap, string inTargetType) : base(inNpc)
        {
            _map = inMap;
            _targetType = inTargetType;
        }

        public GoToMapTileAction(INpcSlime inNpc, GameMapInformation inMap, Vector2 inTargetPosition) : base(inNpc)
        {
            _map = inMap;
            _targetPosition = inTargetPosition;
        }

        public GoToMapTileAction(INpcSlime inNpc, GameMapInformation inMap, List<Vector2> inPath) : base(inNpc)
        {
            _map = inMap;
            _move = new CellMoveObject(inPath, inNpc, _map);
            _targetPosition = inPath.Last();
        }

        public override GameAction Process(float inDelta)
        {
            if (_move == null)
            {
                return _setMoveObject();
            }

            // Once movement finishes, the base Process result decides what runs next.
            if (_move.Process(inDelta))
            {
                return base.Process(inDelta);
            }

            return this;
        }

        private GameAction _setMoveObject()
        {
            if (!string.IsNullOrEmpty(_targetType))
            {
                // The search radius comes from settings for the NPC's associated building; if no
                // tile is found, the action aborts.
                Vector2? tmpTarget = PathHelper.FindNearestTileWithObject(npc.CurrentPosition, _map, _targetType, npc.Nation, Settings.Get().SearchDistance(npc.AssociatedBuilding));
                if (tmpTarget == null)
                {
                    return Abort();
                }
                _targetPosition = (Vector2)tmpTarget;
            }

            // Vector2.Zero counts as no target, which is also the value left when neither a
            // position nor a type was given; such a target aborts.
            if (_targetPosition == Vector2.Zero)
            {
                return Abort();
            }


            System.Diagnostics.Stopwatch tmpStopWatch = _map.Debug.NewStopwatch();
            // Planning time is recorded under a fixed debug label; a null path leaves _move unset,
            // so the action aborts.
            List<Vector2> path = PathHelper.CalculatePathAStar(npc.CurrentPosition, _targetPosition, _map);
            _map.Debug.AddTime(tmpStopWatch, "NPC_CalculatePath GoToMapTileAction");
            if (path != null)
            {              
                _move = new CellMoveObject(path, npc, _map);
            }

            if( _move == null)
            {
                return Abort();

            }

            return this;
        }
    }

}
