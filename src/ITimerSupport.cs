/*
 * Declares two timer starters that take an interval and a tick callback, plus a stop method and an
 * emptiness check.
 */
using System;
using HexagonGameProject.Data.Code;

public interface ITimerSupport
{
    GameTimer StartNewTimer(float inInterval, Action<GameTimer> inTickEvent);
    GameTimer StartNewOneTickTimer(float inInterval, Action<GameTimer> inTickEvent);
    void StopTimer(GameTimer inTimer);
    bool IsEmpty();
}
