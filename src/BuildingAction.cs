/*
 * Base for actions that work on one building, which subclasses reach through the protected
 * building field.
 */
using Godot;
using HexagonGameProject.Data.Code;

namespace HexagonGameProject.Data.Code
{
  public abstract class BuildingAction : GameAction
  {
    protected Building building;
    
    public BuildingAction(Building inBuilding)
    {
      building  = inBuilding;
    }
  }
}
