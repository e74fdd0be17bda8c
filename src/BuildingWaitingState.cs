using Godot;
using HexagonGameProject.Data.Code;

namespace HexagonGameProject.Data.Code
{
  /// <summary>
  /// A plain 3-second wait; the building argument is not used.
  /// </summary>
  public class BuildingWaitingState : WaitAction
  {
    public BuildingWaitingState(Building inBuilding) : base(3)
    {
      // Hier wird aktuell nichts gemacht.
      // Die Funktion wirkt so, ob etwas gemacht wird.
    }

    public override GameAction Process(float inDelta)
    {
      return base.Process(inDelta);
    }
  }
}
