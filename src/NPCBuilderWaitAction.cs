/*
 * Waits 100 seconds times the multiplier. When the base returns null, a fresh wait replaces it, so
 * the builder keeps waiting.
 */
namespace HexagonGameProject.Data.Code {
  public class NPCBuilderWaitAction : WaitAction {
    public NPCBuilderWaitAction() : base(100f) {
      
    }
    
    public override GameAction Process(float inDelta) {
      return base.Process(inDelta) ?? new NPCBuilderWaitAction();
    }
  }
}
