/*
 * Creates an item of the stored type for the NPC's nation, gives it to the NPC and reports it
 * through GameEventHandler.ItemCreated before continuing.
 */
namespace HexagonGameProject.Data.Code {
  public class NPCCreateItemAction : NPCAction {
    private string _itemType;

    public NPCCreateItemAction(INpcSlime inSlime, string inItemType) : base(inSlime) {
      _itemType = inItemType;
    }

    public override GameAction Process(float inDelta) {
      Item tmpItem = ObjectLoadHelper.GetItem(_itemType, npc.Nation);
      npc.AddItem(tmpItem);
      GameEventHandler.Get().ItemCreated(tmpItem);
      return base.Process(inDelta);
    }
  }
}
