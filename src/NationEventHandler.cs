/*
 * Per-nation relay for building notifications. Each method raises its matching event with the
 * given building and does nothing when there are no subscribers. BuildBuilding raises
 * BuildBuildingEvent while BuildingBuild raises BuildingBuildEvent; these are two separate events
 * despite their similar names.
 */
namespace HexagonGameProject.Data.Code {
  public class NationEventHandler {
    public delegate void BuildingEventHandler(Building inBuilding);
    public event BuildingEventHandler BuildingBuildEvent;
    public event BuildingEventHandler BuildBuildingEvent;
    public event BuildingEventHandler BuildingTornDownEvent;
    public event BuildingEventHandler BuildingHasBuildMaterial;

    public void Call_BuildingHasBuildMaterial(Building inBuilding) {
      BuildingHasBuildMaterial?.Invoke(inBuilding);
    }
    
    public void BuildBuilding(Building inBuilding) {
      BuildBuildingEvent?.Invoke(inBuilding);
    }
    
    public void BuildingBuild(Building inBuilding) {
      BuildingBuildEvent?.Invoke(inBuilding);
    }
    
    public void BuildingTornDown(Building inBuilding) {
      BuildingTornDownEvent?.Invoke(inBuilding);
    }
  }
}
