/*
 * Adds up frame time and raises TickEvent once the total reaches the interval, keeping any
 * overshoot for the next tick.
 */
using System;

namespace HexagonGameProject.Data.Code {
  public class GameTimer {
    private float _interval;

    public float TimeAccumulatedSinceLastTick { get; private set; }
    public ITimerSupport TimerParent;

    public event Action<GameTimer> TickEvent;

    public GameTimer(ITimerSupport inTimerParent, float inInterval) {
      _interval = inInterval;
      TimerParent = inTimerParent;
    }

    public void Process(float inDelta) {
      TimeAccumulatedSinceLastTick += inDelta;
      if (TimeAccumulatedSinceLastTick >= _interval) {
        // Subtracting instead of resetting keeps the remainder. With interval 1 and deltas 0.7 and
        // 0.6, the tick fires at 1.3 and 0.3 carries over. At most one tick fires per call.
        TimeAccumulatedSinceLastTick -= _interval;
        TickEvent?.Invoke(this);
      }
    }
  }
}
