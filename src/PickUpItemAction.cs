/*
 * Picks up one item from the stack on the NPC's current cell. A clone with count 1 goes to the
 * NPC, then the stack is updated through ItemHelper.TakeItemFromStack, the lock token is released
 * and the pick-up is reported. With no stack, or if the NPC does not accept the item, it aborts,
 * which also releases the token.
 */
namespace HexagonGameProject.Data.Code {
  public class PickUpItemAction : NPCAction {
    private GameMapInformation _map;
    private RemoveLockToken _token;

    public PickUpItemAction(INpcSlime inNpc, GameMapInformation inMap, RemoveLockToken inToken) : base(inNpc) {
      _map = inMap;
      _token = inToken;
    }

    public override GameAction Process(float inDelta) {
      GameTileInformation tmpInformation = _map.GetCell(npc.CurrentPosition);
      if (tmpInformation.ItemStack == null) {
        return Abort();
      }

      Item tmpItem = tmpInformation.ItemStack.Clone();
      tmpItem.Count = 1;
      if (!npc.AddItem(tmpItem)) {
        return Abort();
      }

      ItemHelper.TakeItemFromStack(tmpInformation);
      _token.RemoveLock();
      GameEventHandler.Get().ItemPickedUp(tmpItem);
      return base.Process(inDelta);
    }

    public override GameAction Abort() {
      _token.RemoveLock();
      return base.Abort();
    }
  }
}
