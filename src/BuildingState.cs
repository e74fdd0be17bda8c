/*
 * Holds the running states of a finished building. ConsumeState polls for an available product;
 * once there is one, it loops through a wait, ConsumeItemState removing the inputs, a wait of the
 * building's WorkRange, and itself again. OperationalState does nothing on each tick. Both turn an
 * abort into a 1.5 wait followed by TearDownBuildingAction.
 */
using HexagonGameProject.Data.Code;

namespace HexagonGameProject.Data.Code
{
  public class ConsumeItemState : BuildingAction
  {
    private ProductionProcess _itemsToRemove;

    public ConsumeItemState(Building inBuilding, ProductionProcess inItemsToRemove) : base(inBuilding)
    {
      _itemsToRemove                                     = inItemsToRemove;
    }

    public override GameAction Process(float inDelta)
    {
      foreach (var tmpItemTuple in _itemsToRemove.RequiredResources())
      {
        // Each resource is a name and count pair; the cell is looked up again for every item, and
        // the event sees the stack before the item is removed.
        for (int tmpItemsLeft = tmpItemTuple.Item2; tmpItemsLeft > 0; tmpItemsLeft--)
        {
          var tmpItemPosition                            = building.GetPlacementPositionForItem(tmpItemTuple.Item1);
          var tmpCell                                    = building.Map.GetCell(tmpItemPosition);
          GameEventHandler.Get().ItemConsumedInTemple(tmpCell.ItemStack);
          tmpCell.TakeItemFromStack();
        }
      }

      return base.Process(inDelta);
    }
  }

  public class ConsumeState : BuildingAction
  {
    public ConsumeState(Building inBuilding) : base(inBuilding)
    {
    }
    public override GameAction Process(float inDelta)
    {
      var tmpProduction                                  = building.AvailableProduct();
      if (tmpProduction != null)
      {
        // Appending this with the default Then clears its own follower, so the cycle repeats until
        // it is aborted.
        return new WaitAction(0.5f).Then(new ConsumeItemState(building, tmpProduction))
                                   .Then(new WaitAction(building.WorkRange))
                                   .Then(this);
      }
      return this;
    }

    public override GameAction Abort()
    {
      return Abort( new WaitAction(1.5f).Then(new TearDownBuildingAction(building, this)) );
    }
  }

  public class OperationalState : BuildingAction
  {
    public OperationalState(Building inBuilding) : base(inBuilding)
    {
    }

    public override GameAction Process(float inDelta)
    {
      // Hier passiert nichts mehr
      return this;
    }

    public override GameAction Abort()
    {
      return Abort( new WaitAction(1.5f).Then(new TearDownBuildingAction(building, this)) );
    }
  }
}
