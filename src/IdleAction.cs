/*
 * Wait action with a default of 0.5 seconds, scaled by the wait multiplier in WaitAction.
 */
namespace HexagonGameProject.Data.Code {
  public class IdleAction : WaitAction {
    public IdleAction(float inIdleTime = 0.5f) : base(inIdleTime) {
      
    }
    
    public override GameAction Process(float inDelta) {
      return base.Process(inDelta);
    }
  }
}
