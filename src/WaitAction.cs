/*
 * Counts the scaled idle time down each frame and returns itself until the time drops below zero,
 * then returns the base action's result.
 */
using System;

namespace HexagonGameProject.Data.Code {
  public class WaitAction : GameAction {
    private float _idleTime;

    public WaitAction(float inIdleTime = 0.5f) {
      _idleTime = inIdleTime;
      // The Settings multiplier is applied once, at construction. For example, 0.5 with multiplier
      // 2 waits 1 second.
      _idleTime *= Settings.Get().WaitMultiplier;
    }

    public override GameAction Process(float inDelta) {
      _idleTime -= inDelta;
      if (_idleTime < 0) {
        return base.Process(inDelta);
      }
      return this;
    }

    public override string ToString() {
      return String.Format("{0} fuer {1}, then {2}", this.GetType().Name, _idleTime, _next?.GetType().Name);
    }
  }
}
