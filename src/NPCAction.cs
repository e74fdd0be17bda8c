/*
 * Base for actions bound to one NPC, kept in the protected npc field for subclasses.
 */
namespace HexagonGameProject.Data.Code {
  public class NPCAction : GameAction {
    protected INpcSlime npc;

    public NPCAction(INpcSlime inNpc) {
      npc = inNpc;
    }

    public override GameAction Process(float inDelta) {
      return base.Process(inDelta);
    }
  }
}
