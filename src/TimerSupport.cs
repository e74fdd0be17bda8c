/*
 * Owns a list of GameTimers and advances all of them from Process. A one-tick timer gets a second
 * handler that stops it after its first tick, so it fires only once.
 */
using System;
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code {
  public class TimerSupport : ITimerSupport {
    private List<GameTimer> _timerList = new List<GameTimer>();

    public GameTimer StartNewTimer(float inInterval, Action<GameTimer> inTickEvent) {
      GameTimer tmpTimer = new GameTimer(this, inInterval);
      tmpTimer.TickEvent += inTickEvent;
      _timerList.Add(tmpTimer);
      return tmpTimer;
    }

    public GameTimer StartNewOneTickTimer(float inInterval, Action<GameTimer> inTickEvent) {
      var tmpTimer = StartNewTimer(inInterval, inTickEvent);
      tmpTimer.TickEvent += inTimer => { StopTimer(inTimer); };
      return tmpTimer;
    }

    public void StopTimer(GameTimer inTimer) {
      _timerList.Remove(inTimer);
    }

    public void Process(float inDelta) {
      // Iterating backward lets a tick handler stop its own timer during the loop without the next
      // timer being skipped.
      for (int tmpI = _timerList.Count - 1; tmpI >= 0; tmpI--) {
        GameTimer tmpTimer = _timerList[tmpI];
        tmpTimer.Process(inDelta);
      }
    }

    public bool IsEmpty() {
      return _timerList.Count == 0;
    }
  }
}
