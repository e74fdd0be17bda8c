/*
 * Finds build positions for a building one block at a time, using bit masks. The map is cut into
 * square blocks of ArrayBlockListSize cells, visited from the map middle outward. For each block,
 * CreateLongHelpArray packs the free nearby cells into 64 longs, one per column with one bit per
 * row. Every offset in the block is tested against the core mask from the map cache and against
 * this surround mask. Offsets that pass both tests go to a callback, which by default paints tile
 * 5.
 */
using Godot;
using HexagonGameProject.Data.Code;
using HexagonGameProject.Data.Code.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace HexagonGameProject.Data.Code
{
  public class DisplayBuildingBuildPositions_Bitshift : MapAction
  {
    private GameMapInformation  _map;
    private TileMap             _infoTileMap;
    private Building            _buildingInfo;

    private BuildingBlockPositionData     _buildingData;
    private List<Vector2>                 _sortedVectorList;

    public DisplayBuildingBuildPositions_Bitshift(TileMap inInfoTileMap, GameMapInformation inMap, Building inBuildingInfo)
    {
      _infoTileMap                                       = inInfoTileMap;
      _infoTileMap?.Clear();
      _map                                               = inMap;
      _buildingInfo                                      = inBuildingInfo;
      Weight                                             = 100;
      _buildingData                                      = inMap.Cache.GetBuildingPositionData(inBuildingInfo);
    }
    
    protected override IEnumerable<Vector2> PositionsToCheck()
    {
      // The block list is built on the first enumeration and kept, so a later enumeration reuses
      // the same order.
      if (_sortedVectorList == null)
        _fillBlockList();

      foreach (var tmpPosition in _sortedVectorList)
        yield return tmpPosition;

      IsFinished = true;
    }

    public override void ActionOnPosition(Vector2 inPosition)
    {
      ActionOnPosition(inPosition, (inOffsetX, inOffsetY) =>
      {
        _infoTileMap?.SetCell(inOffsetX + (int)inPosition.x, inOffsetY + (int)inPosition.y, 5, false, false, false, null);
      });
    }
    public void ActionOnPosition(Vector2 inPosition, Action<int, int> inActionWhenBuildingAllowed)
    {
      // Both borders are the block's cell counts, clipped at the map edge: for a block size of 16,
      // map width 50 and x 48, only 2 columns are tested.
      int tmpWidthLeftBorder                             = Math.Min((int)inPosition.x + BuildingBlockPositionData.ArrayBlockListSize, _map.Width) - (int)inPosition.x;
      int tmpHeightLeftBorder                            = (int)inPosition.y + BuildingBlockPositionData.ArrayBlockListSize;
      tmpHeightLeftBorder                                = Math.Min(tmpHeightLeftBorder, _map.Height) - (int)inPosition.y;
      long[] tmpBuildingMap                              = _map.Cache.GetTileTypedBinarySquare(_buildingInfo, inPosition);

      long[] tmpHelpArray                                = CreateLongHelpArrayForBuildingSurround((int)inPosition.x, (int)inPosition.y);

      // The callback receives offsets relative to the block origin; the one-argument overload adds
      // the origin back.
      for (int tmpX = tmpWidthLeftBorder - 1; tmpX >= 0; tmpX--)
        for (int tmpY = tmpHeightLeftBorder - 1; tmpY >= 0; tmpY--)
        {
          // A set bit in either array blocks the position: the core mask covers the building
          // itself, and the surround mask covers the cells around it.
          if (_canBuildBuildingAtPosition(tmpBuildingMap, _buildingData.CoreBlockArray, tmpX, tmpY)
            // Wenn was angrenzendes im Weg steht, ist der Platz auch nicht OK.
          && _canBuildBuildingAtPosition(tmpHelpArray, _buildingData.SurroundBlockArray, tmpX, tmpY))
            inActionWhenBuildingAllowed(tmpX, tmpY);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private bool _canBuildBuildingAtPosition(long[] inHelpArray, BlockInformation[] inBitBlockArray, int inX, int inY)
    {
      // On odd rows, every run is read one column further right.
      int tmpOffsetXBasedOnStartY     = inX + (inY % 2);
      for (int tmpRun = inBitBlockArray.Length-1; tmpRun >= 0; tmpRun--)
      {
        BlockInformation tmpBlockInformation = inBitBlockArray[tmpRun];
        // Each BlockInformation is a vertical run in one column, covering rows YStart to
        // YStart+YLength-1. Example: YStart 1, YLength 3 and inY 2 test bits 3 to 5 of that
        // column. YLength must stay below 64, since C# masks a long shift count to six bits.
        int tmpXValue                        = tmpBlockInformation.X + tmpOffsetXBasedOnStartY;
        int tmpYValue                        = tmpBlockInformation.YStart + inY;
        long tmpBitChange                    = (1L << tmpBlockInformation.YLength) - 1;
        if (((inHelpArray[tmpXValue] >> tmpYValue) & tmpBitChange) != 0)
        {
          return false;
        }
      }
      return true;
    }

    public long[] CreateLongHelpArrayForBuildingSurround(int inXStart, int inYStart)
    {
      // A surrounding cell is free only with no item, node, building or game object, and a base
      // tile other than None.
      return CreateLongHelpArray(inXStart, inYStart, _buildingInfo, (inCell) => inCell.ItemStack == null && inCell.ObjectNode == null && inCell.BuildingObject == null && inCell.GameObject == null && inCell.BaseTile != TileEnum.None);
    }
    public static long[] CreateLongHelpArray(int inXStart, int inYStart, Building inBuildingInfo, Func<GameTileInformation, bool> inCellIsTraversable)
    {
      // Every bit starts set, meaning blocked, so cells off the map or outside the window stay
      // blocked.
      long[] tmpHelpArray                                = new long[64];
      for (int tmpHelpRun = 0; tmpHelpRun < tmpHelpArray.Length; tmpHelpRun++)
      {
        tmpHelpArray[tmpHelpRun]                         = -1L; // Zur Verwendung als Bitarray
      }

      // --- Help Array fill ---
      int tmpWidthLeftBorder                             = BuildingBlockPositionData.ArrayBlockListSize;
      int tmpWidthRightBorder                            = BuildingBlockPositionData.ArrayBlockListOffset;
      GameMapInformation tmpMap                          = inBuildingInfo.Map;

      // Zum Prüfen muss auch das was angrenzt noch mit geprüft werden.
      int tmpHeightBorder                                = Math.Min(tmpMap.Height, inYStart + tmpWidthLeftBorder + tmpWidthRightBorder);
      // With the start values below, the window runs from ArrayBlockListOffset cells before the
      // block to the same distance past its end, clipped to the map.
      int tmpWidthBorder                                 = Math.Min(tmpMap.Width, inXStart + tmpWidthLeftBorder + tmpWidthRightBorder);

      int tmpWidthStart                                  = Math.Max(0, inXStart - tmpWidthRightBorder);
      int tmpHeightStart                                 = Math.Max(0, inYStart - tmpWidthRightBorder);
      for (int tmpWidth = tmpWidthStart; tmpWidth < tmpWidthBorder; tmpWidth++)
        for (int tmpHeight = tmpHeightStart; tmpHeight < tmpHeightBorder; tmpHeight++)
        {
          GameTileInformation tmpCell                    = tmpMap.GetCell(tmpWidth, tmpHeight);
          if (inCellIsTraversable(tmpCell))
          {
            // Indices are shifted by the offset: with an offset of 2 and start (10, 20), cell (8,
            // 19) clears bit 1 of column 0.
            int tmpWidthBitOffset                        = tmpHeight - inYStart + tmpWidthRightBorder;
            tmpHelpArray[tmpWidth - inXStart + tmpWidthRightBorder] &= ~(1L << tmpWidthBitOffset);
          }
        }

      return tmpHelpArray;
    }

    private void _fillBlockList()
    {
      _sortedVectorList = new List<Vector2>();
      // Only block origins are listed; ActionOnPosition tests every offset within each block.
      for (int tmpWidth = 0; tmpWidth < _map.Width; tmpWidth += BuildingBlockPositionData.ArrayBlockListSize)
        for (int tmpHeight = 0; tmpHeight < _map.Height; tmpHeight += BuildingBlockPositionData.ArrayBlockListSize)
          _sortedVectorList.Add(new Vector2(tmpWidth, tmpHeight));

      Vector2 tmpMapMiddle = new Vector2(_map.Width / 2, _map.Height / 2);
      // Sorting by distance to the middle puts the central blocks first.
      _sortedVectorList = _sortedVectorList.OrderBy(inItem => PathHelper.CalculateDistance(inItem, tmpMapMiddle)).ToList();
    }

    public static void OutputLongArrayAsBinaryStrings(long[] longArray)
    {
      for (int i = 0; i < longArray.Length; i++)
      {
        var tmp = ConvertLongToBinaryString(longArray[i]);
      }
    }
    /// <summary>
    /// Writes bit 63 first, so 5 becomes 61 zeros followed by "101".
    /// </summary>
    public static string ConvertLongToBinaryString(long value)
    {
      char[] bits = new char[64];
      for (int i = 0; i < 64; i++)
      {
        bits[63 - i] = ((value >> i) & 1) == 1 ? '1' : '0';
      }

      return new string(bits);
    }
  }
}
