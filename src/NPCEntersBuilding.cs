/*
 * Hides the NPC while it is inside a building, then continues with the next action.
 */
namespace HexagonGameProject.Data.Code {
  public class NPCEntersBuilding : NPCAction {
    public NPCEntersBuilding(INpcSlime inSlime) : base(inSlime) { }

    public override GameAction Process(float inDelta) {
      npc.SetVisibleState(false);
      return base.Process(inDelta);
    }
  }
}
