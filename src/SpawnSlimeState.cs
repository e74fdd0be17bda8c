/*
 * Spawns a porter at the building's position after an idle wait, which defaults to 3. If AddNPC
 * returns null, a new state with a 0.5 wait takes its place and retries, followed by the action
 * that came after this one.
 */
using Godot;
using HexagonGameProject.Data.Code;

namespace HexagonGameProject.Data.Code
{
  public class SpawnSlimeState : BuildingAction
  {
    private GameMapInformation _map;
    private GameAction         _idle;

    public SpawnSlimeState(Building inBuilding, GameMapInformation inMap, float inIdleTime = 3) : base(inBuilding)
    {
      _map                                               = inMap;
      _idle                                              = new WaitAction(inIdleTime);
    }

    public override GameAction Process(float inDelta)
    {
      _idle                                              = _idle.Process(inDelta);
      if (_idle != null)
        return this; // Noch warten

      var tmpNpc                                         = _map.AddNPC((int)building.Position.x, (int)building.Position.y, building.Nation, NpcTypeEnum.Porter);
      if (tmpNpc == null)
        return new SpawnSlimeState(building, _map, 0.5f).Then(base.Process(inDelta));

      return base.Process(inDelta);
    }
  }
}
