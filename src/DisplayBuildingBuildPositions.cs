/*
 * Marks on an info tile map every cell where the given building could be placed, one cell per
 * position requested. Each cell is visited once, and IsFinished is set only when the consumer asks
 * past the last position.
 */
using Godot;
using HexagonGameProject.Data.Code;
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code
{
  public class DisplayBuildingBuildPositions : MapAction
  {
    private GameMapInformation  _map;
    private TileMap             _infoTileMap;
    private Building            _buildingInfo;

    public DisplayBuildingBuildPositions(TileMap inInfoTileMap, GameMapInformation inMap, Building inBuildingInfo)
    {
      _infoTileMap                                       = inInfoTileMap;
      _infoTileMap?.Clear();
      _map                                               = inMap;
      _buildingInfo                                      = inBuildingInfo;
    }

    protected override IEnumerable<Vector2> PositionsToCheck()
    {
      // The cells are covered in nine interleaved passes with stride 3. For example, the pass with
      // offsets 0 and 1 yields x = 1, 4, 7 … on rows 0, 3, 6 …, so early results spread across the
      // whole map.
      for (int tmpMaxOffset = 3, tmpOffsetX = 0; tmpOffsetX < tmpMaxOffset; tmpOffsetX ++)
        for (int tmpOffsetY = 0; tmpOffsetY < tmpMaxOffset; tmpOffsetY++)
          for (int tmpHeight = tmpOffsetX; tmpHeight < _map.Height; tmpHeight+=tmpMaxOffset)
            for (int tmpWidth = tmpOffsetY; tmpWidth < _map.Width; tmpWidth+=tmpMaxOffset)
              yield return new Vector2(tmpWidth, tmpHeight);

      IsFinished = true;
    }

    public override void ActionOnPosition(Vector2 inPosition)
    {
      // Allowed cells get tile 5 on the tile map, which the constructor cleared.
      if (BuildingHelper.CanAddBuildingAtPosition(_buildingInfo, inPosition, true))
        _infoTileMap.SetCell((int)inPosition.x, (int)inPosition.y, 5 , false, false, false, null);
    }
  }
}
