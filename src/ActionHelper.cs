/*
 * Builds ready-made action chains for a slime NPC that works at a building. Each method locks the
 * item's placement position with RemoveItemFromPile, links walk, wait and item steps with Then,
 * and returns the head of the chain. The lock is taken as soon as the chain is built, before the
 * NPC starts walking, and its token is passed to the step that touches the pile.
 */
using Godot;

namespace HexagonGameProject.Data.Code
{
  /// <summary>
  ///   Wenn Actionketten einen eigenen Scope brauchen, dann können sie mit Then und den typen eines Mehtode
  ///   gesammelt werden.
  ///   Dies begrenzt später die verwendung und vereinfacht die Testbarkeit
  /// </summary>
  public static class ActionHelper
  {
    public static GameAction PickupAndUseItem(string inItemKey, INpcSlime inNpc, Building inBuilding)
    {
      RemoveLockToken tmpLockToken                       = inBuilding.Map.ItemLockHelper.Lock(inBuilding.GetPlacementPositionForItem(inItemKey), ItemLockEnum.RemoveItemFromPile);
      // The message only records which helper took the lock, so tokens can be told apart by
      // origin.
      tmpLockToken.Message                               = "from PickupAndUseItem";
      return new GoToMapTileAction(inNpc, inBuilding.Map, inBuilding.GetPlacementPositionForItem(inItemKey))
            .Then(new PickUpItemAction(inNpc, inBuilding.Map, tmpLockToken))
            .Then(new WaitAction(0.5f))
            .Then(new GoToMapTileAction(inNpc, inBuilding.Map, inBuilding.Position))
            .Then(new WaitAction(0.2f))
            .Then(new NPCUseItemAction(inNpc, true));
    }

    public static GameAction PlaceItemOnBuilding(string inItemKey, INpcSlime inNpc, Building inBuilding)
    {
      RemoveLockToken tmpLockToken                       = inBuilding.Map.ItemLockHelper.Lock(inBuilding.GetPlacementPositionForItem(inItemKey), ItemLockEnum.RemoveItemFromPile);
      tmpLockToken.Message                               = "from PlaceItemOnBuilding";
      // Unlike PickupAndUseItem, the NPC adds the item to the building at the placement position
      // and ends with the walk back and a short wait, with no use step.
      return new GoToMapTileAction(inNpc, inBuilding.Map, inBuilding.GetPlacementPositionForItem(inItemKey))
            .Then(new NPCWiggleAnimation(inNpc, 0.6f, 3))
            .Then(new NPCAddItemToBuilding(inNpc, inBuilding, inItemKey, tmpLockToken))
            .Then(new WaitAction(0.5f))
            .Then(new GoToMapTileAction(inNpc, inBuilding.Map, inBuilding.Position))
            .Then(new WaitAction(0.2f));
    }
  }
}
