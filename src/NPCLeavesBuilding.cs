/*
 * Makes the NPC visible again on leaving a building, then continues with the next action.
 */
namespace HexagonGameProject.Data.Code {
  public class NPCLeavesBuilding : NPCAction {
    public NPCLeavesBuilding(INpcSlime inSlime) : base(inSlime) { }

    public override GameAction Process(float inDelta) {
      npc.SetVisibleState(true);
      return base.Process(inDelta);
    }
  }
}
