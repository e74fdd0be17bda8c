/*
 * Base of a linked chain of actions. Process returns either this, to keep running, or the
 * follower. Then appends at the end of the chain; with inAddSingleAction true, it first detaches
 * whatever followed the appended action.
 */
using System.IO.Compression;

namespace HexagonGameProject.Data.Code
{
  public abstract class GameAction
  {
    protected GameAction _next { get; private set; }

    /// <summary>
    /// Fügt einer bestehenden Aktion eine neue Aktion hinzu
    /// </summary>
    /// <returns>Die Verkettung der Aktionen</returns>
    public GameAction Then(GameAction inNextAction, bool inAddSingleAction = true)
    {
      if (inNextAction == null)
        return this;

      if (inAddSingleAction)
        inNextAction._next         = null;

      if (_next == null)
        _next                      = inNextAction;
      else
        _next.Then(inNextAction, inAddSingleAction);
      return this;
    }

    public virtual GameAction Process(float inDelta)
    {
      return _next;
    }

    public virtual GameAction Abort()
    {
      return _abort();
    }

    protected GameAction Abort(GameAction inNextAbortAction)
    {
      var tmpAbortAction = _abort();
      // Example: if the followers abort to A and the given action is B, B is appended after A; if
      // either is null, the other is returned.
      if (inNextAbortAction != null && tmpAbortAction != null)
        return tmpAbortAction.Then(inNextAbortAction);
      else
        return tmpAbortAction ?? inNextAbortAction;
    }

    private GameAction _abort()
    {
      return _next?.Abort();
    }

    public override string ToString()
    {
      return this.GetType().Name + ", then " + _next?.GetType().Name;
    }
  }
}
