/*
 * Drops the NPC's carried item onto the stack of the cell it stands on, and only logs a message if
 * the stack does not accept it. On abort, it looks for an empty spot within a search limit of 50.
 * It then drops the item right there, walks to the spot first, or, if no spot is found, removes
 * the item and logs that it could not be placed.
 */
using System;

namespace HexagonGameProject.Data.Code {
  public class NPCPlaceDownItemAction : NPCAction {
    public NPCPlaceDownItemAction(INpcSlime inNpc) : base(inNpc) {
      
    }
    
    public override GameAction Process(float inDelta) {
      GameMapInformation tmpMap = npc.Nation.Map;
      Item tmpItem = npc.RemoveItem();
      if (!ItemHelper.AddItemToStack(tmpMap.GetCell(npc.CurrentPosition), tmpItem)) {
        GameEventHandler.Get().Log("Item could not be placed");
      }
      return base.Process(inDelta);
    }

    public override GameAction Abort() {
      Tuple<Godot.Vector2, System.Collections.Generic.List<Godot.Vector2>> tmpNewPosition = 
        PathHelper.FindEmptySpotToDropItem(npc.Nation.Map, npc.CurrentPosition, 50);
      if (tmpNewPosition == null) {
        GameEventHandler.Get().Log("Item " + npc.RemoveItem().Name + " could not be Placed down");
        return base.Abort();
      }
      if (tmpNewPosition.Item1 == npc.CurrentPosition) {
        return Abort(new NPCPlaceDownItemAction(npc));
      }
      // Item2 is the path to the free spot; the drop is chained after the walk along it.
      return Abort(new GoToMapTileAction(npc, npc.Nation.Map, tmpNewPosition.Item2).Then(new NPCPlaceDownItemAction(npc), true));
    }
  }
}
