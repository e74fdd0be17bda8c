/*
 * Takes the carried item away from the NPC as used. Unless the constructor flag is false, it
 * reports this through GameEventHandler.ItemUsed.
 */
namespace HexagonGameProject.Data.Code {
  public class NPCUseItemAction : NPCAction {
    private bool _causeItemUsedEvent;
    public NPCUseItemAction(INpcSlime inSlime, bool inCauseItemUsedEvent = true) : base(inSlime) {
      _causeItemUsedEvent = inCauseItemUsedEvent;
    }

    public override GameAction Process(float inDelta) {
      Item tmpItem = npc.RemoveItem();
      if (_causeItemUsedEvent) {
        GameEventHandler.Get().ItemUsed(tmpItem);
      }

      return base.Process(inDelta);
    }
  }
}
