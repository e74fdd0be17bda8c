/*
 * Tears down a building marked for deletion, then idles in a WaitAction of 500000. Otherwise it
 * aborts itself, which hands control back to the state it was given.
 */
namespace HexagonGameProject.Data.Code
{
  public class TearDownBuildingAction : BuildingAction
  {
    private GameAction _prevAction;

    public TearDownBuildingAction(Building inBuilding, GameAction inPrevAction) : base(inBuilding)
    {
      _prevAction                                        = inPrevAction;
    }

    public override GameAction Abort()
    {
      return Abort(_prevAction);
    }

    public override GameAction Process(float inDelta)
    {
      if (!building.IsMarkedToDelete)
        return Abort();
      // abreißen

      building.TearDown();
      return new WaitAction(500000);
    }
  }
}
