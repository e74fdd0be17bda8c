/*
 * Checks the building each time it runs. While the building cannot work, this action is replaced
 * by a half-second wait followed by a fresh check; once it can, the action moves on.
 */
namespace HexagonGameProject.Data.Code {
  public class WaitForCanWorkAction : GameAction {
    private Building _building;

    public WaitForCanWorkAction(Building inBuilding) {
      _building = inBuilding;
    }

    public override GameAction Process(float inDelta) {
      if (!_building.CanWork()) {
        return new WaitAction(0.5f).Then(new WaitForCanWorkAction(_building), true);
      }

      return base.Process(inDelta);
    }
  }
}
