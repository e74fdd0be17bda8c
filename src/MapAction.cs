/*
 * Base for work spread over map positions. GetPositionEnumerator resumes one shared enumerator, so
 * each call continues where the last one stopped; once it is exhausted, later calls yield nothing.
 */
using Godot;
using System.Collections.Generic;


namespace HexagonGameProject.Data.Code
{
  public abstract class MapAction
  {
    protected abstract IEnumerable<Vector2> PositionsToCheck();
    private IEnumerator<Vector2> _enumerator;
    public int Weight { get; set; } = 1;
    public abstract void ActionOnPosition(Vector2 inPosition);
    public bool IsFinished { get; set; }

    public IEnumerable<Vector2> GetPositionEnumerator()
    {
      _enumerator                                        = _enumerator ?? PositionsToCheck().GetEnumerator();
      while (_enumerator.MoveNext())
      {
        yield return _enumerator.Current;
      }
    }
  }
}
