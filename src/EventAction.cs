/*
 * Runs a callback each time it is processed, then returns the next action.
 */
using System;

namespace HexagonGameProject.Data.Code
{
  public class EventAction : GameAction
  {
    private Action _action;

    public EventAction(Action inEvent)
    {
      _action                                            = inEvent;
    }

    public override GameAction Process(float inDelta)
    {
      _action();
      return base.Process(inDelta);
    }
  }
}
