/*
 * Wait whose countdown stops while the building is paused, so paused time does not count toward
 * the wait.
 */
namespace HexagonGameProject.Data.Code {
  public class WaitActionWithBuildingPaused : WaitAction {
    private Building _building;
    public WaitActionWithBuildingPaused(Building inBuilding, float inIdleTime = 0.5f) : base(inIdleTime) {
      _building = inBuilding;
    }
    
    public override GameAction Process(float inDelta) {
      if (_building.IsPaused) {
        return this;
      }
      return base.Process(inDelta);
    }
  }
}
