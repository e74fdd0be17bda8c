/*
 * Finds a worker for a building. It asks the nation for an idle porter matching the building's
 * worker item type, links porter and building both ways, raises the flag and sends the porter to
 * the building. If none is found, a BuildingWaitingState, a fresh search and then OperationalState
 * take its place, so the search repeats until a porter turns up.
 */
using System;
using Godot;
using HexagonGameProject.Data.Code;

namespace HexagonGameProject.Data.Code
{
  public class SearchForNpcState : BuildingAction
  {
    private GameMapInformation _map;

    public SearchForNpcState(Building inBuilding, GameMapInformation inMap) : base(inBuilding)
    {
      _map                                               = inMap;
    }

    public override GameAction Process(float inDelta)
    {
      var tmpItemType                                    = building.GetWorkerItemTypeString();
      var tmpNpc                                         = building.Nation.GetIdlePorterToConvertToWorker(tmpItemType);
      if (tmpNpc != null)
      {
        tmpNpc.AssociatedBuilding                        = building;
        building.AssociatedSlime                         = tmpNpc;
        if (!String.IsNullOrEmpty(tmpItemType))
        {
          ObjectLoadHelper.SetSlimeWorkerTypeIcon(tmpItemType, tmpNpc);
        }
        building.BuildingNode?.SetFlagRaisedPosition(1);
        tmpNpc.SetNewAction(new GoToMapTileAction(tmpNpc, _map, tmpNpc.AssociatedBuilding.Position));
        return base.Process(inDelta);
      }

      return new BuildingWaitingState(building).Then(new SearchForNpcState(building, _map)).Then(new OperationalState(building));
    }
  }
}
