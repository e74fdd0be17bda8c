/*
 * Lets an NPC harvest the game object on the cell it stands on. The object's ItemDrop becomes an
 * item for the NPC's nation, and each accepted item lowers the object's count until the object and
 * its node are removed. Whatever happens, the action finishes at once and returns its follower.
 */
using System;

namespace HexagonGameProject.Data.Code
{
  public class ActionOnMapItem : NPCAction
  {
    private GameMapInformation  _map;
    
    public ActionOnMapItem(INpcSlime inNpc, GameMapInformation inMap) : base(inNpc)
    {
      _map                                               = inMap;
    }

    public override GameAction Process(float inDelta)
    {
      var tmpCell                                        = _map.GetCell(npc.CurrentPosition);
      if (tmpCell.GameObject != null)
      {
        // An object without ItemDrop is only logged, and the NPC gets nothing.
        if (tmpCell.GameObject.ItemDrop == null)
        {
          GameEventHandler.Get().Log(npc.Nation.Name + ",ItemDrop not found als Typ " + npc.AssociatedBuilding?.Name);
          return base.Process(inDelta);
        }
        var tmpItemDrop                                  = ObjectLoadHelper.GetItem(tmpCell.GameObject.ItemDrop, npc.Nation);
        // If AddItem refuses the item, the object keeps its count and no ItemCreated event is
        // raised.
        if (npc.AddItem(tmpItemDrop))
        {
          tmpCell.GameObject.Count--;
          // Example: a count of 1 drops to 0, so the cell's object is cleared and its node freed.
          if (tmpCell.GameObject.Count < 1)
          {
            tmpCell.GameObject                           = null;
            tmpCell.ObjectNode?.Free();
            tmpCell.ObjectNode                           = null;
          }
          GameEventHandler.Get().ItemCreated(tmpItemDrop);
        }
      }
      return base.Process(inDelta);
    }
  }
}
