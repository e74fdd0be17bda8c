/*
 * Builds its action only when reached: the factory runs at Process time, and this action's
 * follower is appended with its own chain intact.
 */
using System;

namespace HexagonGameProject.Data.Code
{
  public class EventActionDelayed : GameAction
  {
    private Func<GameAction> _action;

    public EventActionDelayed(Func<GameAction> inEvent)
    {
      _action                                            = inEvent;
    }

    public override GameAction Process(float inDelta)
    {
      return _action().Then(_next, false);
    }
  }
}
