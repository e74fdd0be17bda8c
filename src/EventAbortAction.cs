/*
 * Runs a callback only when the chain is aborted; Process keeps the base behaviour and passes
 * straight to the follower.
 */
using System;

namespace HexagonGameProject.Data.Code
{
  public class EventAbortAction : GameAction
  {
    private Action _action;

    public EventAbortAction(Action inEvent)
    {
      _action                                            = inEvent;
    }

    public override GameAction Abort()
    {
      _action();
      return base.Abort();
    }
  }
}
