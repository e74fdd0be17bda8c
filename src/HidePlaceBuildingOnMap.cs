/*
 * Escape handler for building placement. If a building is waiting to be placed, it hides the
 * position selector; otherwise it passes the escape on to EscapeEventHandler.
 */
namespace HexagonGameProject.Data.Code {
  public class HidePlaceBuildingOnMap : IEscapeableObject {
    private GameMapInformation _map;
    public HidePlaceBuildingOnMap(GameMapInformation inMap) {
      _map = inMap;
    }
    
    public IEscapeableObject Escape() {
      if (_map.BuildingToPlace != null) {
        _map.InputHelper.HideBuildPositionSelector();
      } else {
        EscapeEventHandler.Escape();
      }
      return null;
    }
  }
}
