/*
 * Gives an NPC an item by chance, once, then moves on to the next action.
 */
using System;

namespace HexagonGameProject.Data.Code
{
  public class AddItemToNPCAction : NPCAction
  {
    private float   _chanceForItem;
    private Item    _item;
    // One generator for all villagers: generators made in the same tick would share a seed.
    private static Random _random                        = new Random();

    public AddItemToNPCAction(INpcSlime inNpc, float inChanceForItem, Item inItem) : base(inNpc)
    {
      _item                                              = inItem;
      _chanceForItem                                     = inChanceForItem;
    }

    public override GameAction Process(float inDelta)
    {
      var tmpRn                                          = _random.NextDouble();

      // NextDouble returns a value in [0, 1), so a chance of 0.25 gives the item about one time in
      // four, 1 or more always does, and 0 or less never does.
      if (_chanceForItem > tmpRn)
      {
        // The create action runs inline for this one call, and its result is not used.
        new NPCCreateItemAction(npc, _item.Name).Process(inDelta);
      }
      return base.Process(inDelta);
    }
  }
}
