/*
 * Hands the NPC's carried item to a building in one step. If the building refuses it, the item
 * goes back to the NPC. In either case the optional lock token is released and the NPC is removed
 * from the building's visitors.
 */
namespace HexagonGameProject.Data.Code {
  public class NPCAddItemToBuilding : NPCAction {
    private Building _building;
    private string _itemType;
    private RemoveLockToken _token;
    public NPCAddItemToBuilding(INpcSlime inNpc, Building inBuilding, string inItemType, RemoveLockToken inToken) : base(inNpc) {
      _building = inBuilding;
      _itemType = inItemType;
      _token = inToken;
    }

    public override GameAction Process(float inDelta) {
      Item tmpItem = npc.RemoveItem();
      bool tmpDelivered = _building.AddItem(tmpItem);
      if (!tmpDelivered) {
        npc.AddItem(tmpItem);
      }
      _token?.RemoveLock();
      _building.RemoveVisitor(npc);
      // The delivered event fires only for an item the building took.
      if (tmpDelivered)
        GameEventHandler.Get().ItemDelivered(tmpItem);
      return base.Process(inDelta);
    }

    public override GameAction Abort() {
      _token?.RemoveLock();
      // On abort, if an item type is set and the NPC still carries something, the item is put down
      // through the place-down action's abort path, which searches for a free spot.
      if (!string.IsNullOrEmpty(_itemType) && npc.CarriesItem()) {
        return Abort(new NPCPlaceDownItemAction(npc).Abort());
      }

      return base.Abort();
    }
  }
}
