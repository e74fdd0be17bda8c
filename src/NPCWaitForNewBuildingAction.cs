/*
 * Idles in 100-second rounds, renewing itself while the NPC has no associated building, and aborts
 * as soon as one is assigned.
 */
namespace HexagonGameProject.Data.Code {
  public class NPCWaitForNewBuildingAction : IdleAction {
    private INpcSlime _npc;
    public NPCWaitForNewBuildingAction(INpcSlime inNpc) : base(100f) {
      _npc = inNpc;
    }
    
    public override GameAction Process(float inDelta) {
      if (_npc.AssociatedBuilding != null) {
        return Abort();
      }
      return base.Process(inDelta) ?? new NPCWaitForNewBuildingAction(_npc);
    }
  }
}
